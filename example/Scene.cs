// The host's part: the scene that Unity's scene file held, built in code in its plainest form.
// Missing art is a blank placeholder (an empty Sprite, a white Color, a linear AnimationCurve).
// Buttons are kept by the name a player sees, with the OnClick calls the inspector held; the panels'
// animation events are calls made a moment after a panel shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the whole game scene in code and keeps handles to its parts. Load resets the plugin,
/// selects the preferences file, hands Build to Host.Load and then runs one frame. Build makes the
/// camera, then the globals, the play area, the UI and the game, in that order, because later steps
/// read what earlier ones set: the UI uses tickets, globals, the feature checker and the gauges,
/// and the game uses the UI's panels and labels, discoBall, gate, line, bumpers and the ads
/// manager. Each button and switch is registered under its visible name so that Press can find it,
/// each panel is recorded for printing, and PanelEvent components run calls a set time after a
/// panel is enabled.
/// </summary>
public class Scene
{
	/// <summary>The scene's pressable objects by the name a player sees (several may share a name on different screens).</summary>
	public readonly Dictionary<string, List<GameObject>> buttons = new Dictionary<string, List<GameObject>>();
	/// <summary>The screens and panels, in the order they are printed.</summary>
	public readonly List<GameObject> panels = new List<GameObject>();

	public Camera camera;
	public Transform holder;
	public Globals globals;
	public GameScript game;
	/// <summary>
	/// Set in BuildUI. Go and Later read ui only when their calls run, so those calls need BuildUI
	/// to have finished.
	/// </summary>
	public UIManager ui;
	public TicketManager tickets;
	public PatternManager patterns;
	public LedPanel ledPanel;
	public LedPattern ledPattern;

	/// <summary>Loads the scene (preferences from the file when one is named) and runs its first frame.</summary>
	public static Scene Load(string preferencesFile = null)
	{
		// Runs before Build, which writes achievement maxima into PluginScript.Instance.
		PluginScript.Reset();
		Host.UsePreferencesFile(preferencesFile);
		var scene = new Scene();
		// Build is passed as a callback, and Host.Load decides when it runs.
		Host.Load(scene.Build);
		// One frame runs before the scene is returned, so the first command meets a scene that has
		// already updated once.
		Host.RunFrames(1);
		return scene;
	}

	/// <summary>Presses the visible button of that name; false when none is on screen.</summary>
	public bool Press(string name)
	{
		List<GameObject> list;
		if (!buttons.TryGetValue(name, out list)) return false;
		// Of the objects sharing a name, the first one that is alive and active in the hierarchy
		// is chosen. The `g &&` test uses Unity's bool conversion, which is false for destroyed
		// objects. "Back", for example, exists on several screens, and only the one on the shown
		// screen is active.
		var go = list.FirstOrDefault(g => g && g.activeInHierarchy);
		if (go == null) return false;
		// Every click handler on the object receives the click, with the object's own position as
		// the pointer position; both Button and Toggle handle clicks this way.
		foreach (var h in go.GetComponents<UnityEngine.EventSystems.IPointerClickHandler>())
			h.OnPointerClick(new UnityEngine.EventSystems.PointerEventData { position = go.transform.position });
		return true;
	}

	// ---- building helpers
	static readonly Sprite blank = new Sprite("blank");
	/// <summary>
	/// Names run from 0 to n-1: Sprites("eyes", 2) gives "eyes 0" and "eyes 1".
	/// </summary>
	static Sprite[] Sprites(string prefix, int n) { return Enumerable.Range(0, n).Select(i => new Sprite(prefix + " " + i)).ToArray(); }
	static AnimationCurve Linear() { return AnimationCurve.Linear(0, 0, 1, 1); }
	/// <summary>
	/// Starts and ends at 1 and rises to 1.3 at the midpoint.
	/// </summary>
	static AnimationCurve Bump() { return new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 1.3f), new Keyframe(1, 1)); }

	static GameObject New(string name, Transform parent, bool active = true)
	{
		var go = new GameObject(name);
		// Passing false keeps the local position, rotation and scale as set instead of preserving
		// world values, which the holder's 0.01 scale relies on.
		if (parent != null) go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

	static void Set(object target, string field, object value)
	{
		// Reaches non-public fields as well. A misspelt field name makes GetField return null, so
		// the build fails at SetValue with a null reference.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	static Text Label(string name, Transform parent, string text = "")
	{
		var t = Add<Text>(New(name, parent));
		t.text = text;
		return t;
	}

	/// <summary>
	/// Every image shares the one blank sprite.
	/// </summary>
	static Image Img(string name, Transform parent, bool active = true)
	{
		var i = Add<Image>(New(name, parent, active));
		i.sprite = blank;
		return i;
	}

	/// <summary>
	/// Panels start hidden unless asked otherwise. Creation order is the order Show prints them in.
	/// </summary>
	GameObject Panel(string name, Transform parent, bool active = false)
	{
		var go = New(name, parent, active);
		panels.Add(go);
		return go;
	}

	/// <summary>
	/// Names may repeat. The list keeps creation order, which is the order Press searches.
	/// </summary>
	void Register(string name, GameObject go)
	{
		List<GameObject> list;
		if (!buttons.TryGetValue(name, out list)) buttons[name] = list = new List<GameObject>();
		list.Add(go);
	}

	/// <summary>
	/// Listeners are added in argument order and run in that order on a click. Each button gets a
	/// child Text named "label" showing its name, which Show leaves out.
	/// </summary>
	Button Btn(string name, Transform parent, params UnityAction[] onClick)
	{
		var go = New(name, parent);
		var b = Add<Button>(go);
		foreach (var a in onClick) b.onClick.AddListener(a);
		Label("label", go.transform, name);
		Register(name, go);
		return b;
	}

	Toggle Switch(string name, Transform parent, bool on, UnityAction onChange)
	{
		var go = New(name, parent);
		var t = Add<Toggle>(go);
		// isOn is set before the listener is attached, so the starting value triggers no call.
		// Every later change calls onChange, whatever the new value is.
		t.isOn = on;
		t.onValueChanged.AddListener(v => onChange());
		Register(name, go);
		return t;
	}

	/// <summary>An animation event of a panel: calls made `delay` seconds after it shows.</summary>
	static void OnShow(GameObject panel, float delay, UnityAction call)
	{
		// Each call adds its own PanelEvent, so one panel can hold several with different delays;
		// the Pachinko panel gets three, at 0, 1.5 and 3 seconds.
		var e = Add<PanelEvent>(panel);
		e.delay = delay;
		e.call.AddListener(call);
	}

	/// <summary>A menu move: GoTo the screen, then Activate once the curtain move is done.</summary>
	UnityAction Go(Func<GameObject> screen)
	{
		// The screen is passed as a Func so it is read on click, not while building. This is
		// needed because buttons such as Play are built before ui.ModeUI is assigned.
		return () => { ui.GoTo(screen()); Later(0.5f, ui.Activate); };
	}

	/// <summary>
	/// Runs on the UIManager object's PanelEvent. That component has no delay and no calls, so
	/// enabling it does nothing, and it serves only for its coroutines.
	/// </summary>
	void Later(float delay, UnityAction call) { ui.GetComponent<PanelEvent>().Later(delay, call); }

	/// <summary>
	/// Each public RefAudioClip field gets a clip named after the field, and each RefAudioClip[]
	/// field gets three clips named the field name plus 0, 1 and 2.
	/// </summary>
	static void Clips(object owner)
	{
		foreach (var f in owner.GetType().GetFields())
		{
			if (f.FieldType == typeof(RefAudioClip)) f.SetValue(owner, new RefAudioClip { name = f.Name });
			if (f.FieldType == typeof(RefAudioClip[])) f.SetValue(owner, Enumerable.Range(0, 3).Select(i => new RefAudioClip { name = f.Name + i }).ToArray());
		}
	}

	/// <summary>
	/// Fills the public "key" field by reflection, for preference types whose defaults are left as
	/// they are.
	/// </summary>
	static T Pref<T>(string key) where T : new()
	{
		var p = new T();
		typeof(T).GetField("key").SetValue(p, key);
		return p;
	}

	static PlayerPreference Int(string key, int def = 0) { return new PlayerPreference { key = key, defaultValue = def }; }
	static PlayerPreferenceTransaction Count(string key, int def) { return new PlayerPreferenceTransaction { key = key, defaultValue = def }; }
	static PlayerPreferenceBool Flag(string key, bool def = false) { return new PlayerPreferenceBool { key = key, defaultValue = def }; }

	/// <summary>
	/// Builds a reference to the field with that name on the script. Tickets, bonus buttons,
	/// achievement observers and the best-score label use these references to share the preferences
	/// held in globals.
	/// </summary>
	static T Field<T>(MonoBehaviour script, string name) where T : new()
	{
		var f = new T();
		typeof(T).GetField("script").SetValue(f, script);
		typeof(T).GetField("fieldName").SetValue(f, name);
		return f;
	}

	// ---- the scene
	void Build()
	{
		var camGO = New("Main Camera", null);
		// The camera sits at z -10, in front of the world at z 0.
		camGO.transform.localPosition = new Vector3(0, 0, -10);
		camera = Add<Camera>(camGO);
		var scroller = Add<CameraScroller>(camGO);
		scroller.cameraCurve = Linear();
		scroller.speed = 10f;

		// BuildGlobals must come first, because BuildUI looks up the FeatureChecker it creates,
		// and BuildGame looks up the UnityAdsManager that BuildUI creates.
		BuildGlobals();
		BuildPlayArea();
		BuildUI();
		BuildGame();
	}

	// Globals, levels, features, sound, effects, tickets, ads, achievements
	void BuildGlobals()
	{
		var g = New("Globals", null);
		globals = Add<Globals>(g);
		// Also used as the level manager's pack count.
		globals.maxPack = 5;
		globals.UseAfro = Flag("UseAfro"); globals.UseZapColor = Flag("UseZapColor");
		globals.UseMostColor = Flag("UseMostColor"); globals.UseMoreTime = Flag("UseMoreTime");
		globals.first_arcade = Flag("first_arcade", true);
		globals.bestScore = Int("bestScore"); globals.ask4rateCount = Int("ask4rateCount");
		// Tickets start at 10, the same as the TicketManager's max.
		globals.ticketsCount = Count("ticketsCount", 10);
		globals.LastTicket = Pref<PlayerPreferenceDateTime>("LastTicket");
		globals.ZapCount = Count("ZapCount", 3); globals.AfroCount = Count("AfroCount", 3);
		globals.MostColorCount = Count("MostColorCount", 3); globals.MoreTimeCount = Count("MoreTimeCount", 3);
		globals.zapUsed = Flag("zapUsed"); globals.afroUsed = Flag("afroUsed");
		globals.mostColorUsed = Flag("mostColorUsed"); globals.moreTimeUsed = Flag("moreTimeUsed");
		globals.ask4Rate_never = Flag("ask4Rate_never");
		globals.lastUnlocked = Int("lastUnlocked");
		globals.finished_level = Pref<PlayerPreferenceArrayBool>("finished_level");
		globals.firstSignIn = Flag("firstSignIn", true);
		globals.volume_sfx = new PlayerPreferenceFloat { key = "volume_sfx", defaultValue = 1f };
		globals.volume_music = new PlayerPreferenceFloat { key = "volume_music", defaultValue = 1f };

		tickets = Add<TicketManager>(New("Tickets", null));
		tickets.max = 10;
		// 600 seconds is one ticket every ten minutes.
		tickets.interval_in_seconds = 600;
		// The manager reads and writes globals.ticketsCount and globals.LastTicket through these
		// field references, so both share one preference each.
		tickets.ticketCount = Field<ScriptFieldPlayerPreferenceTransaction>(globals, "ticketsCount");
		tickets.LastTicketRequest = Field<ScriptFieldPlayerPreferenceDateTime>(globals, "LastTicket");
		globals.tickets = tickets;

		// achievement counters: the game's observers and the service's definitions
		var ach = Add<AchievmentPlayerPref>(New("Achievements", null));
		ach.observers = new List<AchievmentPlayerPref.ObservableInt>();
		ach.observersArrayInt = new List<AchievmentPlayerPref.ObservableArrayInt>();
		ach.observersArray2DInt = new List<AchievmentPlayerPref.ObservableArray2DInt>();
		ach.observersBool = new List<AchievmentPlayerPref.ObservableBool>();
		// Each entry is the achievement name, its goal and whether progress is incremental.
		var goals = new (string name, int goal, bool incremental)[] {
			("poppedBubble", 1000, true), ("moregames", 1, false), ("newsletter", 1, false), ("share", 1, false),
			("social", 1, false), ("healer", 50, true), ("warmup", 20, true), ("dancingFinger", 1, false),
			("crowddrawer", 1, false), ("saver", 1, false), ("daddycool", 1, false), ("boogie", 5, false),
			("partyrocker", 10, false), ("ultimatemove", 1, false), ("groovytour", 20, false), ("putyourhandsup", 1, false),
			("yourethemc", 1, false), ("iwillsurvive", 1, false), ("stayinalive", 1, false), ("nightfever", 1, false),
			("itwasclose", 1, false) };
		foreach (var a in goals)
		{
			// Each name must be a public field of Globals; otherwise GetField returns null and
			// SetValue throws.
			typeof(Globals).GetField(a.name).SetValue(globals, Int(a.name));
			// The observer links "ach_" plus the name to the globals preference of that name, with
			// the same maximum the plugin is given below.
			ach.observers.Add(new AchievmentPlayerPref.ObservableInt {
				achievment = "ach_" + a.name, incremental = a.incremental, maximum = a.goal,
				preference = Field<ScriptFieldIntObservable>(globals, a.name) });
			PluginScript.Instance.GetAchievment("ach_" + a.name).maximum = a.goal;
		}

		var levels = Add<LevelManager>(New("LevelManager", null));
		levels.pack_count = globals.maxPack;
		levels.line_y = new List<int> { -250, -300, -350 };

		var features = Add<FeatureChecker>(New("FeatureChecker", null));
		Set(features, "Pachinko", true);

		var audio = New("Audio", null);
		Add<SoundEventManager>(audio);
		Clips(Add<AudioCollection>(audio));

		var fx = Add<FXManager>(New("FXManager", null));
		fx.sfx_disappearance = Effect("Disappearance");
		fx.sfx_most_color = Effect("MostColor");
		fx.sfx_Heal = Effect("Heal");
		fx.sfx_color_bomb = Effect("ColorBombBlast");
		// Five colours: blue, green, purple, red and yellow.
		fx.colors = new[] { new Color(0, 0, 1), new Color(0, 1, 0), new Color(0.5f, 0, 0.5f), new Color(1, 0, 0), new Color(1, 1, 0) };
	}

	static GameObject Effect(string name)
	{
		var go = New(name, null);
		Add<ParticleSystem>(go);
		// The particle object is turned into a prefab, and the FX manager keeps the prefab.
		return Host.MakePrefab(go);
	}

	// The camera's world: the game holder "Spawners" (one local unit a screen pixel, origin at the
	// screen centre) holds the play area and, below it, the pachinko area.
	void BuildPlayArea()
	{
		holder = New("Spawners", null).transform;
		// At 0.01 scale, the gate at local y -570 lies at world y -5.7.
		holder.localScale = new Vector3(0.01f, 0.01f, 0.01f);
		gate = Add<BoxCollider2D>(New("Gate", holder));
		gate.transform.localPosition = new Vector3(0, -570);
		gate.size = new Vector2(520, 20);
		foreach (var side in new[] { -1, 1 })
		{
			var wall = Add<BoxCollider2D>(New(side < 0 ? "box left" : "box right", holder));
			// The walls stand at x -270 and 270. Each is 2800 tall, centred at -400, so it spans
			// -1800 to 1000 and reaches down to the floor's centre line.
			wall.transform.localPosition = new Vector3(side * 270, -400);
			wall.size = new Vector2(20, 2800);
		}
		var floor = Add<BoxCollider2D>(New("box floor", holder));
		floor.transform.localPosition = new Vector3(0, -1800);
		// 560 wide spans -280 to 280, meeting the walls' outer edges at 280.
		floor.size = new Vector2(560, 20);
		// Starts hidden. Both modes get this object as their Line, and Board prints it only while
		// it is active.
		line = Img("Line", holder, false).gameObject;
		Add<ScrollZone>(New("Scroll", holder));
		New("FXHolder", holder);

		var pachinkoArea = New("PachinkoArea", holder).transform;
		pachinkoArea.localPosition = new Vector3(0, -400);
		bumpers = new Transform[4];
		for (int i = 0; i < 4; i++)
		{
			var b = New("Bumper " + (i + 1), pachinkoArea);
			Add<CircleCollider2D>(b);
			Add<SpriteRenderer>(b).sprite = blank;
			// With the area at -400, the bumpers lie at holder y -800, -1000, -1200 and -1400.
			b.transform.localPosition = new Vector3(0, -400 - 200 * i);
			b.transform.localScale = new Vector3(90, 90, 90);
			bumpers[i] = b.transform;
		}
		gauges = new Pachinko[3];
		for (int i = 0; i < 3; i++)
		{
			var go = New("Gauge " + (i + 1), holder);
			// The gauges sit at x -170, 0 and 170, each above the exit of the same index.
			go.transform.localPosition = new Vector3(-170 + 170 * i, -1560);
			var trigger = Add<BoxCollider2D>(go);
			trigger.isTrigger = true;
			trigger.size = new Vector2(160, 40);
			var p = Add<Pachinko>(go);
			p.sprites = Sprites("prize", 6);
			p.gaugeColor = Sprites("gauge", 4);
			p.Icon = Img("icon", go.transform);
			p.Touched = Add<Slider>(New("gauge", go.transform));
			p.Gaugefiller = Img("filler", p.Touched.transform);
			gauges[i] = p;
			var exit = New("Exit " + (i + 1), holder);
			// bubbles that come to rest on the floor stay inside the exit
			exit.transform.localPosition = new Vector3(-170 + 170 * i, -1725);
			// The 170 × 130 box centred at -1725 spans -1790 to -1660, and its bottom edge meets
			// the floor's top at -1790.
			var et = Add<BoxCollider2D>(exit);
			et.isTrigger = true;
			et.size = new Vector2(170, 130);
			var e = Add<Exit>(exit);
			// The middle exit scores 20 and the two side exits score 10.
			e.score = i == 1 ? 20 : 10;
			e.countCollision = Add<TextMesh>(New("count", exit.transform));
		}
	}

	/// <summary>
	/// Set in BuildPlayArea and read later: gauges by the win screen's prize slots, and the others
	/// by the game modes.
	/// </summary>
	GameObject line;
	BoxCollider2D gate;
	Transform[] bumpers;
	Pachinko[] gauges;

	GameObject BubblePrefab()
	{
		var go = New("Bubble", null);
		var b = Add<Bubble>(go);
		Add<Rigidbody2D>(go);
		b.bbCollider = Add<CircleCollider2D>(go);
		b.bbCollider.isTrigger = true;
		// The trigger at radius 1.24 reaches past the solid body collider of radius 1 on the
		// child.
		b.bbCollider.radius = 1.24f;
		b.sp_body = Add<SpriteRenderer>(go);
		Add<CircleCollider2D>(New("body", go.transform)).radius = 1f;
		b.sp_eyes = Add<SpriteRenderer>(New("eyes", go.transform));
		var blink = Add<AnimFrameSP>(b.sp_eyes.gameObject);
		blink.frames = Sprites("eyes", 2);
		blink.rate = 2f;
		b.GlassesGO = New("glasses", go.transform, false);
		Add<SpriteRenderer>(b.GlassesGO);
		b.OutlineBubble = New("outline", go.transform, false);
		Add<SpriteRenderer>(b.OutlineBubble);
		b.OutlineEyes = New("outline eyes", b.OutlineBubble.transform);
		Add<SpriteRenderer>(New("left", b.OutlineEyes.transform));
		Add<SpriteRenderer>(New("right", b.OutlineEyes.transform));
		b.PaintedGO = New("painted", go.transform, false);
		b.FrozeGO = Add<SpriteRenderer>(New("frozen", go.transform, false));
		b.bubble_sprites = Sprites("bubble", 5);
		b.deadBody = new Sprite("dead bubble");
		b.speed_inflating = 2f;
		b.validSize = new[] { 40f, 45f, 50f };
		// Starts empty. Groups walks this list to join touching bubbles.
		b.colliding = new List<Collider2D>();
		return Host.MakePrefab(go);
	}

	/// <summary>A bonus or malus: its script with its type, a body that falls onto the pile, a sprite.</summary>
	T Bonus<T>(string name, Enums.eBonus type) where T : AbstractBonusMalus
	{
		var go = New(name, null);
		var bm = Add<T>(go);
		bm.type = type;
		bm.bump = Bump();
		Add<Rigidbody2D>(go);
		Add<CircleCollider2D>(go).radius = 1f;
		Add<SpriteRenderer>(go).sprite = new Sprite(name);
		Host.MakePrefab(go);
		return bm;
	}

	AbstractBonusMalus[] BonusPrefabs()
	{
		var med = Bonus<Medicine>("Medicine", Enums.eBonus.Med);
		med.outline = New("outline", med.transform, false);
		var more = Bonus<MoreTime>("MoreTime", Enums.eBonus.MoreTime);
		var piece = New("TimePiece", null);
		Img("sprite", piece.transform);
		var curve = Add<CurveAtoB>(piece);
		curve._c = Linear();
		curve._c1 = Linear();
		more.piece = Host.MakePrefab(piece);
		var zap = Bonus<NukeOneColor>("Zap", Enums.eBonus.ZapColor);
		zap.sprites = Sprites("zap", 5);
		zap.sp = zap.GetComponent<SpriteRenderer>();
		var most = Bonus<MostColorStays>("MostColor", Enums.eBonus.MostColorStays);
		var afro = Bonus<BBAfro>("Afro", Enums.eBonus.Afro);
		afro.bubbleSprite = Sprites("afro bubble", 5);
		afro.afroSprite = Sprites("afro", 5);
		// the area it recolours: a second collider on it, as large as the grown hair
		var area = Add<CircleCollider2D>(afro.gameObject);
		area.isTrigger = true;
		// Slightly larger than the bubble's 1.24 trigger.
		area.radius = 1.26f;
		var hair = New("afro", afro.transform);
		hair.transform.localScale = new Vector3(0.56f, 0.56f, 0.56f);
		// Set by reflection, since these fields need not be public.
		Set(afro, "sp_Bubble", afro.GetComponent<SpriteRenderer>());
		Set(afro, "sp_afro", Add<SpriteRenderer>(hair));
		Set(afro, "curveGrow", Linear());
		Set(afro, "_speed", 1f);
		var bomb = Bonus<ColorBomb>("ColorBomb", Enums.eBonus.ColorBomb);
		bomb.sprites = Sprites("bomb", 5);
		bomb.sp = bomb.GetComponent<SpriteRenderer>();
		var speakers = Bonus<Malus.Speakers>("Speakers", Enums.eBonus.Speakers);
		speakers.sp = speakers.GetComponent<SpriteRenderer>();
		var disco = Bonus<Disco>("Disco", Enums.eBonus.Disco);
		return new AbstractBonusMalus[] { med, more, zap, most, afro, bomb, speakers, disco };
	}

	void BuildGame()
	{
		var go = New("Game", null);
		game = Add<GameScript>(go);
		// Bubbles and other spawned objects go under the Spawners holder, inside its pixel-sized
		// units.
		game.spawnroot = holder.gameObject;
		var star = New("Score", null);
		Add<CanvasGroup>(star);
		var feedback = Add<FeedbackScript>(star);
		feedback.txt = Label("text", star.transform);
		feedback.icn = Img("star", star.transform);
		game.StarPrefab = Host.MakePrefab(star);

		globals.BubblePrefab = BubblePrefab();
		var square = New("Square", null);
		// The 1.6 box at scale 60 is 96 units across.
		square.transform.localScale = new Vector3(60, 60, 60);
		Add<BoxCollider2D>(square).size = new Vector2(1.6f, 1.6f);
		Add<SpriteRenderer>(square).sprite = new Sprite("square");
		Add<Malus.Square>(square);
		globals.SquarePrefab = Host.MakePrefab(square);

		// Classic parents it keeping its world scale, so the prefab holds its size in the world
		var trophy = New("Trophy", null);
		trophy.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		Add<Rigidbody2D>(trophy).mass = 0.1f;
		Add<CircleCollider2D>(trophy).radius = 1f;
		Add<SpriteRenderer>(trophy).sprite = new Sprite("trophy");
		Add<Trophy>(trophy);

		var classic = Add<Classic>(go);
		classic.TrophyPrefab = Host.MakePrefab(trophy);
		classic.Bumpers = bumpers;
		var arcade = Add<Arcade>(go);
		// Five values, one for each entry in the array.
		arcade.maxTime = new[] { 6f, 5f, 4f, 3.5f, 3f };
		arcade.labelScore = ui.scoreLabel;
		arcade.DiscoBall = discoBall;
		// Both modes start with empty lists and share the gate and the line; afterwards only
		// arcade gets bonus types.
		foreach (AbstractMode m in new AbstractMode[] { classic, arcade })
		{
			m.available_bonus = new List<Enums.eBonus>();
			m.available_color = new List<Enums.eBBColor>();
			m.Gate = gate;
			m.Line = line;
		}
		arcade.available_bonus.AddRange(new[] { Enums.eBonus.ZapColor, Enums.eBonus.Afro, Enums.eBonus.MostColorStays, Enums.eBonus.Disco });

		var tuto = Add<TutoScript>(go);
		tuto.PopUp = ui.TutoUI;
		tuto.popUpRect = (RectTransform)ui.TutoUI.transform;
		tuto.text1 = Label("text1", ui.TutoUI.transform);
		tuto.title2 = Label("title", ui.TutoUI.transform);
		tuto.text2 = Label("text", ui.TutoUI.transform);
		tuto.image = Img("image", ui.TutoUI.transform);
		tuto.layout_image = Add<LayoutElement>(tuto.image.gameObject);
		tuto.BTN = Btn("OK", ui.TutoUI.transform, tuto.CloseTuto).gameObject;
		tuto.veil = New("veil", ui.TutoUI.transform.parent, false);
		var steps = new List<TutoScript.TutoStep>();
		// Steps 0 to 3 have level 0, steps 4 to 12 have levels 1 to 9, and step 13 has -1. Images
		// start at step 4, a button shows on step 3 and from step 4 on, and the first three wait
		// for the next step. Example: step 5 has level 2 and keys "tuto_t5" and "tuto_5", with
		// "20" as its replacement.
		for (int i = 0; i < 14; i++)
			steps.Add(new TutoScript.TutoStep {
				lvl_id = i < 4 ? 0 : i < 13 ? i - 3 : -1, img = blank, key_t2 = "tuto_t" + i, key_2 = "tuto_" + i,
				withImage = i >= 4, withBTN = i == 3 || i >= 4, waitForNext = i < 3, autoclose = false,
				replace = i >= 4 && i < 13 ? "20" : "", replace2 = "" });
		tuto.steps = steps.ToArray();

		// Created in BuildUI, which has already run.
		var ads = Object.FindObjectOfType<UnityAdsManager>();
		var factory = Add<BonusFactory>(New("BonusFactory", null));
		factory.prefabs = BonusPrefabs();

		// banners: at home, and a square one on the pause, lost and win screens
		OnShow(ui.HomeUI, 0f, () => ui.ShowPub(0));
		OnShow(ui.GameUI, 0f, () => ui.HidePub(0));
		OnShow(ui.PauseUI, 0f, ads.DisplaySquare);
		OnShow(ui.LostUI, 0f, ads.DisplaySquare);
		OnShow(ui.WinUI, 0f, ui.ShouldReactivateSquare);
		// The game screen gets three events: the banner is hidden and the curtains open at once,
		// and the tutorial is checked after one second.
		OnShow(ui.GameUI, 0f, ui.OpenCurtains);
		OnShow(ui.GameUI, 1f, game.ShowTuto);
		OnShow(ui.HomeUI, 0f, ui.CloseCurtains);
		// The pachinko screen's sequence: the victory and rainbow labels and the fully opened
		// curtains at once, the victory hidden and the pachinko opened at 1.5 s, and the bonus
		// time hidden at 3 s.
		OnShow(ui.PachinkoUI, 0f, () => { ui.PachinkoLabelVictory.SetActive(true); ui.PachinkoRainbowLabel.SetActive(true); ui.OpenTotalCurtains(); });
		OnShow(ui.PachinkoUI, 1.5f, () => { ui.PachinkoDisableVictory(); game.OpenPachiko(); });
		OnShow(ui.PachinkoUI, 3f, ui.PachinkoDisableBonusTime);
	}

	GameObject discoBall;

	void BuildUI()
	{
		var canvas = New("Canvas", null);
		Add<Canvas>(canvas);
		var c = canvas.transform;
		var uiGO = New("UIManager", null);
		Add<PanelEvent>(uiGO);
		ui = Add<UIManager>(uiGO);
		var home = Add<HomeScript>(New("HomeScript", null));
		var ads = Add<UnityAdsManager>(New("UnityAdsManager", null));
		// Created in BuildGlobals.
		var features = Object.FindObjectOfType<FeatureChecker>();

		// lights: curtains and their patterns, spotlights
		ui.curtains = new Material("curtains");
		ui.curtainsMask = new Material("curtains mask");
		patterns = Add<PatternManager>(New("PatternManager", null));
		// Five patterns, each with a texture and a mask texture named after it and a 2-second
		// timer.
		Set(patterns, "patterns", new[] { "Home", "Red", "Rainbow", "Pachinko", "Disco" }
			.Select(n => new PatternManager.sLedPattern { name = n, text = new Texture2D(n), text2 = new Texture2D(n + " mask"), timer = 2f }).ToArray());
		patterns.rt_mask1 = (RectTransform)Img("mask left", c, false).transform;
		patterns.rt_mask2 = (RectTransform)Img("mask right", c, false).transform;
		patterns.alphaCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
		ui.LeftCurtain = Add<LerpCurtain>(Img("curtain left", c).gameObject);
		ui.RightCurtain = Add<LerpCurtain>(Img("curtain right", c).gameObject);
		ui.spots = new SpotlightScript[2];
		for (int i = 0; i < 2; i++)
		{
			var s = Add<SpotlightScript>(Img("spotlight " + (i + 1), c).gameObject);
			s.possibleColors = new[] { new Color(1, 0.2f, 0.6f), new Color(0.2f, 0.6f, 1), new Color(1, 0.9f, 0.2f) };
			s.RedLight = new Color(1, 0, 0, 0.6f);
			// The first spot turns between -60 and 60 and leaves at -90; the second turns between
			// 60 and 180 and leaves at 270.
			s.minRot = i == 0 ? -60 : 60; s.maxRot = i == 0 ? 60 : 180; s.OutRot = i == 0 ? -90 : 270;
			s.minSpeed = 0.3f; s.maxSpeed = 0.8f;
			ui.spots[i] = s;
		}
		discoBall = New("DiscoBall", c, false);
		var ball = Add<AnimBouleHome>(discoBall);
		ball.cord = (RectTransform)Img("cord", discoBall.transform).transform;
		ball.boule = (RectTransform)Img("ball", discoBall.transform).transform;
		ball.curve = Linear();
		ball.panel = discoBall;
		ball._fromCord = 0; ball._toCord = 300; ball._fromYCord = 640; ball._toYCord = 490; ball._fromBoule = 640; ball._toBoule = 340;
		Add<InfiniteRotate>(ball.boule.gameObject).RotateZ = true;
		var shadow = Img("shadow", ball.boule);
		Add<ShadowRotation>(shadow.gameObject);
		Add<LusterTwinkle>(Img("sparkle", ball.boule).gameObject);

		// the ticket bar
		ui.TicketUI = Panel("Tickets", c, true);
		var count = Add<TicketLabel>(Label("ticket count", ui.TicketUI.transform).gameObject);
		count.tickets = tickets;
		var time = Add<TicketLabel>(Label("ticket time", ui.TicketUI.transform).gameObject);
		time.tickets = tickets;
		time.timer = true;
		ui.BottomUI = Panel("Banner", c);
		ui.adsSprite = Img("ad", ui.BottomUI.transform);

		// home
		ui.HomeUI = Panel("Home", c, true);
		var h = ui.HomeUI.transform;
		var title = Add<ReplaceText>(Label("title", h, "%1s").gameObject);
		title.toReplace = new[] { "%1s" };
		title.replaceBy = new[] { "app_name" };
		Add<LevelProgression>(Label("progression", h).gameObject).GetProg = true;
		var mascot = Add<AnimFrame>(New("mascot", h));
		mascot.frames = Sprites("mascot", 4);
		mascot.rate = 0.25f;
		mascot.ignoreIG = true;
		var glow = Add<FadeComeAndGo>(Img("glow", h).gameObject);
		glow.curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
		glow.speed = 0.5f;
		ledPanel = Add<LedPanel>(Img("led panel", h).gameObject);
		ledPanel.width = 8; ledPanel.height = 4; ledPanel.base_color = Color.black;
		// 32 images for the 8 × 4 panel. Show cuts the LED letters into rows by this width and
		// height, so the count must match.
		for (int i = 0; i < 32; i++) Img("led " + i, ledPanel.transform);
		ledPattern = ScriptableObject.CreateInstance<LedPattern>();
		ledPattern.width = 3; ledPattern.height = 4; ledPattern.dir_x = 1; ledPattern.speed = 5; ledPattern.loop = true;
		ledPattern.oneColorPerColumn = true;
		ledPattern.colors = new[] { Color.red, new Color(1, 1, 0), new Color(0, 0, 1) };
		// Runs each time Home shows, restarting the pattern from a stopped panel.
		OnShow(ui.HomeUI, 0f, () => { ledPanel.Stop(); ledPanel.Play(ledPattern); ui.EnableSpot(); });
		home.icn_gamecenter = Img("game services icon", h);
		home.sp_Connected = new Sprite("connected");
		home.sp_Disconnected = new Sprite("disconnected");
		// A click tracks the action, turns the spotlights off, then moves to the mode screen.
		Btn("Play", h, () => ui.Track("Play"), ui.DisableSpot, Go(() => ui.ModeUI));
		var settings = Panel("Settings", c);
		Btn("Settings", h, () => ui.Track("Settings"), () => settings.SetActive(true));
		ui.PlayServicesUI = Panel("Game services", c);
		Btn("Game services", h, () => ui.Track("GameServices"), () => ui.PlayServicesUI.SetActive(true), home.UpdateGPGS);
		Btn("More games", h, home.MoreGames).gameObject.AddComponent<KillMeIfNecessary>().onAmazon = true;
		Btn("Newsletter", h, home.NewsLetter);
		Btn("Share", h, () => home.Share(true));
		Btn("Facebook", h, home.Facebook);
		Btn("App of the day", h, home.AppOfTheDay);
		var quit = Panel("Quit?", c);
		Btn("Quit", h, () => quit.SetActive(true));
		Btn("Yes", quit.transform, home.Quit);
		Btn("No", quit.transform, () => ui.Track("QuitNo"), () => quit.SetActive(false));
		Btn("Other games", quit.transform, home.OtherGames);

		var ps = ui.PlayServicesUI.transform;
		// Connecting is followed by a refresh of the home screen's connection state.
		home.ConnexionBTN = Btn("Connect", ps, home.Connect, home.UpdateGPGS).gameObject;
		home.AchievementBTN = Btn("Achievements", ps, home.ShowAchievement).gameObject;
		home.LeaderboardBTN = Btn("Leaderboards", ps, home.ShowLeaderboard).gameObject;
		Btn("Close", ps, () => ui.PlayServicesUI.SetActive(false));

		var st = settings.transform;
		// Starts on. Any change calls OnChangeToogle(true), whatever the switch's new state is.
		ui.tg_sound = Switch("Sound", st, true, () => ui.OnChangeToogle(true));
		ui.soundToggle = Img("sound icon", st);
		ui.SoundOn = new Sprite("sound on");
		ui.SoundOFF = new Sprite("sound off");
		ui.soundToggle.sprite = ui.SoundOn;
		// Only Pachinko starts on, matching the Pachinko flag set true in BuildGlobals.
		features.pachinko_t = Switch("Pachinko", st, true, features.PachinkoToggle);
		features.speakers_t = Switch("Speakers", st, false, features.SpeakersToogle);
		features.inflating_t = Switch("Inflating", st, false, features.InflatingToggle);
		features.colorbomb_t = Switch("Color bomb", st, false, features.ColorBombToggle);
		features.squarebloc_t = Switch("Square", st, false, features.SquareBlocToggle);
		features.exploging_t = Switch("Exploding", st, false, features.ExplodingToggle);
		features.trophypachinko_t = Switch("Trophy pachinko", st, false, features.TrophyPachinkoToggle);
		features.intermediate_t = Switch("Intermediate", st, false, features.IntermediateStateToggle);
		features.skinnedBubble_t = Switch("Skinned", st, false, features.SkinnedBubbleToggle);
		features.ice_t = Switch("Ice", st, false, features.IceToggle);
		Btn("Privacy", st, home.PrivacyPolicies);
		Btn("Rate", st, home.Rate);
		Btn("Close", st, () => settings.SetActive(false));

		// mode and level select
		ui.ModeUI = Panel("Mode", c);
		var m = ui.ModeUI.transform;
		Btn("Challenge", m, () => ui.Track("LevelSelector"), Go(() => ui.LevelUI));
		// Arcade starts at once, without a curtain move or a delayed Activate.
		Btn("Arcade", m, () => game.StartArcade());
		Btn("Back", m, Go(() => ui.HomeUI), ui.EnableSpot);
		var best = Add<GetPreference>(Label("best score", m).gameObject);
		best.preference = Field<ScriptFieldPlayerPreference>(globals, "bestScore");
		best.res = "res_bestscore";

		ui.LevelUI = Panel("Levels", c);
		var l = ui.LevelUI.transform;
		OnShow(ui.LevelUI, 0f, ui.SetLevels);
		ui.packTXT = Label("pack", l);
		ui.leftArrow = Btn("Previous pack", l, ui.PreviousPack).gameObject;
		ui.rightArrow = Btn("Next pack", l, ui.NextPack).gameObject;
		Btn("Back", l, Go(() => ui.ModeUI));
		ui.LBPan = New("LBPan", l);
		Add<Pan>(ui.LBPan);
		ui.smoothin = new Lerp();
		ui.levelButtons = new LevelButton[20];
		// Twenty level buttons, each registered as "level N" so that "press level 3" reaches the
		// third.
		for (int i = 0; i < 20; i++)
		{
			var b = New("level " + (i + 1), ui.LBPan.transform);
			var lb = Add<LevelButton>(b);
			Add<Animator>(b);
			var ab = Add<AdvancedButton>(b);
			// On a click, the listeners run in this order: launch, track, then Activate half a
			// second later.
			ab.onClick.AddListener(lb.Launch);
			ab.onClick.AddListener(ui.TrackLaunch);
			ab.onClick.AddListener(() => Later(0.5f, ui.Activate));
			Set(lb, "_Background_normal", Img("normal", b.transform));
			Set(lb, "_Background_selected", Img("selected", b.transform));
			Set(lb, "_Background_selected2", Img("selected 2", b.transform));
			Set(lb, "_Background_selected3", Img("selected 3", b.transform));
			// Named "number", which Show leaves out.
			Set(lb, "_Level", Label("number", b.transform));
			Set(lb, "Sprites", Sprites("level button", 2));
			Set(lb, "_tColors", new[] { new Color(0.5f, 0.5f, 0.5f), Color.white, new Color(1, 0.9f, 0.2f) });
			lb.giggle_curve = Linear();
			lb.click = new RefAudioClip { name = "click" };
			lb.blocked = new RefAudioClip { name = "blocked" };
			Register("level " + (i + 1), b);
			ui.levelButtons[i] = lb;
		}

		// launchers: from the level select, and after a game
		ui.LauncherUI = Launcher("Launcher", c, false);
		// Two launchers. Only the one opened from level select also reactivates when Back is
		// pressed.
		ui.LauncherWinUI = Launcher("Launcher (after a game)", c, true);
		ui.InfoUI = Panel("Info", c);
		Label("text", ui.InfoUI.transform, "Not enough tickets: wait for the next one.");
		Btn("OK", ui.InfoUI.transform, () => ui.InfoUI.SetActive(false));

		// the game screen
		ui.GameUI = Panel("Game", c);
		var gm = ui.GameUI.transform;
		ui.timeSlider = Add<Slider>(New("time", gm));
		ui.advancementSlider = Add<Slider>(New("advancement", gm));
		ui.challenge = New("challenge", gm);
		ui.goalScore = New("goal score", gm);
		ui.goalCombo = New("goal combo", ui.challenge.transform);
		ui.comboLabel = Label("combo", ui.goalCombo.transform);
		ui.comboGoalLabel = Label("combo goal", ui.goalCombo.transform);
		ui.goalChain = New("goal chain", ui.challenge.transform);
		ui.chainBubble = Label("chain size", ui.goalChain.transform);
		ui.chainCount = Label("chains", ui.goalChain.transform);
		ui.chainGoal = Label("chain goal", ui.goalChain.transform);
		ui.goalTrophy = New("goal trophy", ui.challenge.transform);
		ui.trophyCount = Label("trophies", ui.goalTrophy.transform);
		ui.trophyGoal = Label("trophy goal", ui.goalTrophy.transform);
		ui.scoreLabel = Label("score", gm);
		var pulse = Add<ScaleAnim>(ui.scoreLabel.gameObject);
		pulse.curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
		pulse.size = 0.2f; pulse.speed = 2; pulse.speed_shrink = 4; pulse.direct_start = true;
		// Disabled until the game turns it on.
		pulse.enabled = false;
		Add<LevelProgression>(Label("level", gm).gameObject);
		Btn("Pause", gm, () => game.Pause(true));

		ui.TutoUI = Panel("Tutorial", c);
		ui.TutoCanvas = Add<Canvas>(ui.TutoUI);
		ui.TutoDisable = new GameObject[0];
		ui.tutoLabel = Label("tutorial label", ui.TutoUI.transform);
		ui.goalLabel = Label("goal", ui.TutoUI.transform);

		ui.PauseUI = Panel("Pause", c);
		Btn("Resume", ui.PauseUI.transform, () => game.Pause(false));
		AfterGameButtons(ui.PauseUI.transform);

		ui.DiscoTimeUI = Panel("Disco time", c);
		Rainbow("disco", ui.DiscoTimeUI.transform, "res_disco_time");
		ui.PachinkoUI = Panel("Pachinko", c);
		ui.PachinkoLabelVictory = Label("Victory", ui.PachinkoUI.transform, "Victory!").gameObject;
		ui.PachinkoRainbowLabel = Rainbow("bonus time", ui.PachinkoUI.transform, "res_bonus_time");
		ui.PachinkoSlider = Add<Slider>(New("pachinko time", ui.PachinkoUI.transform));
		ui.PachinkoSlider.maxValue = 10;

		// after a game
		ui.WinUI = Panel("Win", c);
		var w = ui.WinUI.transform;
		ui.WinGO = New("stars", w, false);
		var prizes = new PachinkoStruct[3];
		for (int i = 0; i < 3; i++)
		{
			var slot = New("prize " + (i + 1), w, false);
			// Each prize slot shows the gauge with the same index, so BuildPlayArea must already
			// have made the gauges.
			prizes[i] = new PachinkoStruct { icn = Img("icon", slot.transform), txt = Label("count", slot.transform), pck = gauges[i] };
		}
		ui.pachinko1 = prizes[0]; ui.pachinko2 = prizes[1]; ui.pachinko3 = prizes[2];
		ui.no_pachinko = Label("no prize", w, "No prize this time").gameObject;
		Btn("Next", w, ui.NextLevel);
		AfterGameButtons(w);

		ui.LostUI = Panel("Lost", c);
		// These sit inside the Lost panel but are recorded as panels of their own, so Show lists
		// each one that is active.
		ui.ChallengeLostUI = Panel("Challenge lost", ui.LostUI.transform);
		ui.ArcadeLostUI = Panel("Arcade end", ui.LostUI.transform);
		ui.endScoreLabel = Label("end score", ui.ArcadeLostUI.transform);
		ui.bestScoreLabel = Label("best", ui.ArcadeLostUI.transform);
		OnShow(ui.ArcadeLostUI, 0f, ui.SetScore);
		AfterGameButtons(ui.LostUI.transform);

		ui.Ask4RateUI = Panel("Ask for rate", c);
		var ask = ui.Ask4RateUI.transform;
		Btn("Yes", ask, home.Ask4RateYes);
		Btn("No", ask, home.Ask4RateNo);
		Btn("Never", ask, home.NeverAgain);
		home.Ask4RateYesEvent = new Button.ButtonClickedEvent();
		home.Ask4RateNoEvent = new Button.ButtonClickedEvent();
		// Both answers close the rate prompt and show the Win screen.
		foreach (var e in new[] { home.Ask4RateYesEvent, home.Ask4RateNoEvent })
			e.AddListener(() => { ui.Ask4RateUI.SetActive(false); ui.WinUI.SetActive(true); });

		ui.EndScreenUI = Panel("End", c);
		Btn("Home", ui.EndScreenUI.transform, ui.GoHome);
		Btn("Share", ui.EndScreenUI.transform, () => home.Share(false));
		Btn("Rate", ui.EndScreenUI.transform, home.Rate);
		ui.BonusUI = Panel("Bonus", c);

		// the rewarded-video offer
		ads.pan = Panel("Video offer", c);
		var ad = ads.pan.transform;
		ads.ui = Add<UI>(canvas);
		ads.title = Label("title", ad);
		ads.desc = Label("description", ad);
		ads.icn = Img("icon", ad);
		Add<Timer>(Add<Slider>(New("countdown", ad)).gameObject);
		ads.ticket = new Sprite("ticket");
		ads.time = new Sprite("time");
		ads.bubble = new Sprite("bubble");
		// The video ticket offer defaults to 3.
		ads.videoAvailableTicket = Int("videoAvailableTicket", 3);
		ads.lastTicket = Pref<PlayerPreferenceDateTime>("lastTicketAd");
		Btn("Yes", ad, ads.Yes);
		Btn("No", ad, ads.No);
	}

	GameObject Rainbow(string name, Transform parent, string key)
	{
		var r = Add<RainbowLabel>(Label(name, parent).gameObject);
		// Five colours, from red to blue.
		r.colors = new[] { Color.red, new Color(1, 0.5f, 0), new Color(1, 1, 0), new Color(0, 1, 0), new Color(0, 0, 1) };
		r.Key = key;
		r.toUpper = true;
		return r.gameObject;
	}

	/// <summary>
	/// Pause, Win and Lost all get Retry, Home and Mode. Press picks whichever of the same-named
	/// buttons is on screen.
	/// </summary>
	void AfterGameButtons(Transform t)
	{
		Btn("Retry", t, ui.Restart);
		Btn("Home", t, ui.GoHome, ui.EnableSpot);
		Btn("Mode", t, ui.GoMode);
	}

	/// <summary>
	/// Builds a launcher panel. Each bonus button reads and writes the globals flag and count named
	/// in its tuple, and Play spends two tickets and then starts a challenge, in that order.
	/// </summary>
	GameObject Launcher(string name, Transform parent, bool afterGame)
	{
		var go = Panel(name, parent);
		var t = go.transform;
		var launcher = Add<LauncherScript>(go);
		launcher.labelGoal = Label("goal", t);
		launcher.MalusList = new[] { "Square", "ColorBomb", "Speakers", "Ice", "Exploding", "Intermediate", "Inflating" }
			.Select(n => Img("malus " + n, t).gameObject).ToArray();
		launcher.noMalus = Img("no malus", t).gameObject;
		Add<LevelProgression>(Label("level", t).gameObject);
		var desc = New("description", t, false);
		var descText = Label("text", desc.transform);
		foreach (var p in new[] { ("Afro", "UseAfro", "AfroCount"), ("Zap", "UseZapColor", "ZapCount"),
			("MostColor", "UseMostColor", "MostColorCount"), ("MoreTime", "UseMoreTime", "MoreTimeCount") })
		{
			var b = New(p.Item1, t);
			var bb = Add<BonusButton>(b);
			bb.valueToChange = Field<ScriptFieldPlayerPreferenceBool>(globals, p.Item2);
			bb.count = Field<ScriptFieldPlayerPreferenceTransaction>(globals, p.Item3);
			bb.btnNormal = Img("normal", b.transform);
			bb.btnSelected = Img("selected", b.transform);
			bb.icn = Img("icon", b.transform);
			bb.check = Img("check", b.transform);
			bb.howMuch = Label("count", b.transform);
			bb.Desc = descText;
			// Example: "Afro" gives the key "res_bonus_afro".
			bb.key = "res_bonus_" + p.Item1.ToLowerInvariant();
			bb.bName = p.Item1;
			bb.SpriteNormal = Sprites("power-up", 2);
			bb.Icons = Sprites(p.Item1, 2);
			bb.TextColors = new[] { new Color(0.5f, 0.5f, 0.5f), Color.white };
			bb.Outlines = new[] { Add<Outline>(bb.howMuch.gameObject) };
			Register(p.Item1, b);
		}
		Btn("Play", t, () => tickets.Spend(2), () => game.StartChallenge());
		if (afterGame) Btn("Back", t, ui.BackLauncher);
		else Btn("Back", t, ui.BackLauncher, () => Later(0.5f, ui.Activate));
		return go;
	}
}

/// <summary>A panel's animation event: when the panel shows, its calls run after the delay.</summary>
public class PanelEvent : MonoBehaviour
{
	public float delay;
	public UnityEvent call = new UnityEvent();

	/// <summary>
	/// OnEnable runs each time the panel is enabled, so the calls repeat on every show. With no
	/// delay they run at once; otherwise a coroutine waits. Unity stops coroutines when the object
	/// is deactivated, so a panel hidden before the delay ends skips the call.
	/// </summary>
	void OnEnable() { if (delay <= 0) call.Invoke(); else StartCoroutine(After(delay, call.Invoke)); }

	/// <summary>
	/// The wait runs on this component's object, so deactivating that object cancels any pending
	/// call.
	/// </summary>
	public void Later(float seconds, UnityAction action) { StartCoroutine(After(seconds, action)); }

	IEnumerator After(float seconds, UnityAction action)
	{
		yield return new WaitForSeconds(seconds);
		action();
	}
}
