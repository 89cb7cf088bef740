/*
 * Classic game mode built on AbstractMode. Init resets the 60-second timer, loads the level's goal
 * and amounts from LevelManager, and starts bubble spawning plus, if enabled, the ice coroutine.
 * Gameloop runs each frame: it checks progress toward the combo, chain-reaction or trophy goal,
 * counts the timer down, and returns Lost when time runs out. When the goal is met and the
 * pachinko feature is on, it switches to Pachinko. OpenPachinko then starts PachinkoTime, and
 * Gameloop returns Win once that coroutine sets pachinkoOver. On level 0 the first_tuto,
 * check_bubble and check_medicine flags drive a scripted tutorial that overrides input handling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Classic : AbstractMode {

	public GameObject TrophyPrefab;
	public Transform[] Bumpers;

	#region GOAL_COMPONENT
	protected int _comboMax;
	/// <summary>
	/// Each setter in this region writes its backing field and then pushes the new values to
	/// UIManager, so assign the property, not the field, to keep the HUD in step.
	/// </summary>
	protected int comboMax {
		get { return _comboMax; }
		set { 
			_comboMax = value;
			UIManager.SetCombo(combo, _comboMax);
		}
	}

	protected int _combo;
	protected int combo {
		get { return _combo; }
		set {
			_combo = value;
			UIManager.SetCombo(_combo, comboMax);
		}
	}

	protected int _requiredBB;
	/// <summary>
	/// Smallest group size that counts toward chainCount (see CheckHitBubble); it is loaded from
	/// the same level amount as comboMax.
	/// </summary>
	protected int requiredBB {
		get { return _requiredBB; }
		set {
			_requiredBB = value;
			UIManager.SetCountChain(requiredBB, chainCount, chainMax);
		}
	}

	protected int _chainCount;
	protected int chainCount {
		get { return _chainCount; }
		set {
			_chainCount = value;
			UIManager.SetCountChain(requiredBB, chainCount, chainMax);
		}
	}
	protected int _chainMax;
	protected int chainMax {
		get { return _chainMax; }
		set {
			_chainMax = value;
			UIManager.SetCountChain(requiredBB, chainCount, chainMax);
		}
	}

	protected int _trophyMax;
	protected int trophyMax {
		get { return _trophyMax; }
		set {
			_trophyMax = value;
			UIManager.SetTrophies(trophyCount, trophyMax);
		}
	}
	protected int _trophyCount;
	public int trophyCount {
		get { return _trophyCount; }
		set {
			_trophyCount = value;
			UIManager.SetTrophies(trophyCount, trophyMax);
		}
	}

	/// <summary>
	/// Counts trophies created or scheduled this run; Gameloop creates more only while it stays
	/// below trophyMax.
	/// </summary>
	private int _instantiateTrophies;

	protected Enums.eGoal _goal;
	protected Enums.eGoal goal {
		get { return _goal; }
		set {
			_goal = value;
			UIManager.SetGoal(_goal);
		}
	}
	#endregion

	/// <summary>
	/// Seconds left in the pachinko phase; the setter mirrors it on the pachinko slider.
	/// </summary>
	private float _pachinkoTimer;
	private float pachinkoTimer {
		get { return _pachinkoTimer; }
		set {
			_pachinkoTimer = value;
			UIManager.SetPachinkoSlider(_pachinkoTimer);
		}
	}

	/// <summary>
	/// Stays true until the first SpawningBubble run ends; until then Gameloop does not respawn
	/// trophies.
	/// </summary>
	private bool firstdrop;

	#region TUTORIAL
	private bool first_tuto;
	private bool check_bubble;
	private bool check_medicine;
	private bool tuto_dropped;
	private bool most_dropped;
	/// <summary>
	/// Seconds of play before the MostColorStays bonus is dropped, rolled once per Init between 20
	/// and 40.
	/// </summary>
	private float _most_drop;
	#endregion

	private Trophy _trophy;

	#region Init
	public override void Init(GameObject s)
	{
		base.Init(s);

		// reset de retry 
		if (GameScript.retryFromLost >= 2)
		{
		    // After two or more retries from a loss, one random colour is removed from the pool.
		    this.available_color.RemoveAt(Random.Range(0, this.available_color.Count));
		}

		#region GATE
		this.Gate.enabled = true;
		#endregion

		// _startTimer keeps the starting value so Gameloop can work out the elapsed time when the
		// goal is reached.
		timer =  _startTimer = 60f;
		score = 0;
		maxBubble = 35;
		BBCount = 0;
		advance = 0f;

		first_tuto = false;
		tuto_showed = false;
		_fullTime = 0f;
		_most_drop = Random.Range(20f, 40f);
		most_dropped = false;

		#region BONUS
		available_bonus.Clear();
		if (Globals.I.UseAfro.val) available_bonus.Add(Enums.eBonus.Afro);
		if (Globals.I.UseZapColor.val) available_bonus.Add(Enums.eBonus.ZapColor);
		if (Globals.I.UseMostColor.val) available_bonus.Add(Enums.eBonus.MostColorStays);
		if (Globals.I.UseMoreTime.val) available_bonus.Add(Enums.eBonus.MoreTime);
		#endregion

		// Removes a trophy left over from a previous run before the new level starts.
		if (FindObjectOfType<Trophy>()) DestroyImmediate(FindObjectOfType<Trophy>().gameObject);


		#region ICE_COMPONENT
		// Clears all features first, so only this level's malus is active afterwards.
		FeatureChecker.DesactivateAll();
		FeatureChecker.Activate(LevelManager.I[Globals.level_id].malus);

		// The iced list and ice coroutine exist only when the ice feature is on; the later
		// StopCoroutine calls check IceRoutine for null for that reason.
		if (FeatureChecker.IceOn()) {
			iced = new List<Bubble>();
			IceRoutine = IceManager();
			StartCoroutine(IceRoutine);
		}

		#endregion


		goal = LevelManager.I[Globals.level_id].goal;
		// The level's amount sets both comboMax and requiredBB, and amount2 sets chainMax; in
		// trophy levels they take other meanings below.
		comboMax = LevelManager.I[Globals.level_id].amount;
		combo = 0;
		requiredBB = LevelManager.I[Globals.level_id].amount;
		chainCount = 0;
		chainMax = LevelManager.I[Globals.level_id].amount2;
		_instantiateTrophies = 0;
		trophyCount = 0;
		// A single trophy has to be brought down to win a trophy level.
		trophyMax = 1;
		Line.SetActive(goal == Enums.eGoal.Trophy);

		if (goal == Enums.eGoal.Trophy)
		{
			// In trophy levels amount sets how many colours stay: 5 - amount random colours are
			// removed, e.g. amount 3 removes two.
			for (int i = 0; i < (5 - LevelManager.I[Globals.level_id].amount); i++)
			{
				available_color.RemoveAt(Random.Range(0, available_color.Count));
			}
			// In trophy levels amount2 is the y position of the finish line.
			Line.transform.localPosition = new Vector3(0f, LevelManager.I[Globals.level_id].amount2);
		}

		firstdrop = true;
		if (Globals.level_id == 0)
		{
			first_tuto = true;
			check_bubble = true;
			check_medicine = false;
		}

		// The first drop spawns 35 bubbles.
		StartCoroutine(spawn_routine = SpawningBubble(35));
	}

	/// <summary>
	/// Creates a trophy under the "Spawners" object and stores it in _trophy for the line check in
	/// Gameloop; SpawningBubble also calls it by name through Invoke.
	/// </summary>
	void InstantiateTrophy()
	{
		GameObject t = Instantiate(TrophyPrefab); t.transform.SetParent(GameObject.Find("Spawners").transform);
		_trophy = t.GetComponent<Trophy>();
		_trophy.WakeMeUp();
	}
	#endregion

	#region CleanLevel
	public override void CleanLevel()
	{
		base.CleanLevel ();
	}
	#endregion

	#region Gameloop
	public override Enums.eGameState Gameloop ()
	{
		// During the scripted tutorial the base loop is skipped. Clicks are raycast here,
		// colliders whose names contain "Scroll" or "box" are ignored, and the timer does not run.
		if (first_tuto)
		{
			if (Input.GetMouseButtonDown(0))
			{
				Vector2 ray = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				RaycastHit2D hit = Physics2D.Raycast(ray, Vector2.zero);
			
				if (hit.collider != null)
				{
					if (!hit.collider.name.Contains("Scroll") && !hit.collider.name.Contains("box")){
						CheckHitBubble (hit);
						CheckHitBonus (hit);
					}
				}
			}

			return Enums.eGameState.Normal;
		}
		
		Enums.eGameState state = base.Gameloop ();
		// Time is added up only until the single MostColorStays drop fires, and only if that bonus
		// is enabled.
		if (!most_dropped && available_bonus.Contains(Enums.eBonus.MostColorStays))
		{
			_fullTime += Time.deltaTime;

			if (_fullTime >= _most_drop)
			{
				BonusFactory.Create(Enums.eBonus.MostColorStays);
				most_dropped = true;
			}
		}

		if (goal == Enums.eGoal.Combo)
		{
			// advance is the goal's progress fraction, e.g. combo 3 of comboMax 5 gives 0.6; the
			// combo goal ends on an exact match.
			advance = (float) combo / comboMax;
			if (combo == comboMax) state = Enums.eGameState.Over;
		}

		if (goal == Enums.eGoal.ChainReaction)
		{
			advance = (float) chainCount / chainMax;
			if (chainCount >= chainMax)
			{
				state = Enums.eGameState.Over;	
			}
		}

		if (goal == Enums.eGoal.Trophy)
		{
			advance = (float) trophyCount / trophyMax;

			if (_trophy != null)
			{
				// The trophy goal is met as soon as the trophy falls below the finish line.
				if (_trophy.transform.position.y < Line.transform.position.y)
				{
					trophyCount = 1;
					state = Enums.eGameState.Over;
				}
			}

			// Once the first drop is done, a trophy is created again only if none exist and the
			// cap is not yet reached.
			if (_instantiateTrophies < trophyMax && !firstdrop)
			{
				var trophies = FindObjectsOfType<Trophy>();
				if (trophies.Length == 0)
				{
					InstantiateTrophy();
					_instantiateTrophies++;
				}
			}
		}

		// The timer pauses during pachinko, after the goal is met, and while the tutorial panel is
		// shown.
		if (pachinko == null && state != Enums.eGameState.Over && !UIManager.I.TutoUI.activeSelf)
		{
			timer -= Time.deltaTime;
		}
		if (timer <= 0 && state != Enums.eGameState.Over)
		{
			// Running out of time stops spawning and icing before the level is reported Lost.
			if (spawn_routine != null) StopCoroutine(spawn_routine);
			if (IceRoutine != null) StopCoroutine(IceRoutine);
			state = Enums.eGameState.Lost;
		}

		// While pachinko runs, Normal is returned until PachinkoTime sets pachinkoOver; then
		// pachinko is cleared and Win is returned once.
		if (pachinko != null)
		{
			if (!pachinkoOver) return Enums.eGameState.Normal;
			else
			{
				pachinko = null;
				return Enums.eGameState.Win;
			}
		}

		if (state == Enums.eGameState.Over)
		{
			if (IceRoutine != null) StopCoroutine(IceRoutine);
		}

		// On the first Over frame with pachinko enabled and its panel still hidden, the stats are
		// counted and the pachinko audio starts. daddycool counts a finish within 30 seconds (e.g.
		// 35 s left of 60 means 25 elapsed). ultimatemove counts a finish with 2 s or less left.
		// If pachinko is off, Over is returned unchanged.
		if (!UIManager.I.PachinkoUI.activeSelf && FeatureChecker.PachinkoOn() && state == Enums.eGameState.Over)
		{
			state = Enums.eGameState.Pachinko;
			if (_startTimer - timer <= 30.0f) Globals.I.daddycool.val++;
			if (timer <= 2f) Globals.I.ultimatemove.val++; 
			UIManager.ItsPachinkoTime();
			AudioCollection.FadeVolumeIG(0f,0f,true);
            SoundEventManager.I.Play(AudioCollection.I.jingle_victory);
			AudioCollection.StartMusicDisco(1.5f);
			if (IceRoutine != null) StopCoroutine(IceRoutine);
			IceRoutine = null;
		}
		else if (UIManager.I.PachinkoUI.activeSelf && state == Enums.eGameState.Over) 
		{
			// Later frames keep reporting Pachinko while its panel stays open.
			state = Enums.eGameState.Pachinko;
		}

		return state;
	}
	#endregion

	#region Pachinko GameLoop
	/// <summary>
	/// Gives every active bubble that is not already dying a 10-second countdown, then starts
	/// PachinkoTime only if it is not already running.
	/// </summary>
	public override void OpenPachinko()
	{
		ClearHint();
		OpenGate(false);
		UIManager.I.GameUI.SetActive(false);
		foreach(Transform child in sp_bubble.Root.transform){
			Bubble tmp = child.GetComponent<Bubble>();
			if (child.gameObject.activeSelf && tmp.dying == null)
			{
				tmp.dying = tmp.CountdownToDie(10f);
				tmp.StartCoroutine(tmp.dying);			
			}	
		}
		if (pachinko == null)
		{
			pachinkoOver = false;
			pachinko = PachinkoTime();
			StartCoroutine(pachinko);
		}
	}

	public IEnumerator pachinko = null;
	bool pachinkoOver = false;

	/// <summary>
	/// Bonus phase. It moves the bumpers, rolls three distinct pachinko bonuses, and scrolls the
	/// camera down. It then updates the bubble spawner by hand each frame until the bubbles run
	/// out, 10 seconds pass, or every bonus is collected.
	/// </summary>
	IEnumerator PachinkoTime()
	{
		#region PACHINKO_BUMPER
		ChangeBumper();
		#endregion

		#region PACHINKO_BONUS
		UIManager.I.pachinko1.pck.Reset();
		// Slot 2 is rerolled until it differs from slot 1, and slot 3 until it differs from both.
		do	{
			UIManager.I.pachinko2.pck.Reset();
		} while(UIManager.I.pachinko2.pck.Equals(UIManager.I.pachinko1.pck));

		do {
			UIManager.I.pachinko3.pck.Reset();
		} while (UIManager.I.pachinko3.pck.Equals(UIManager.I.pachinko1.pck) || UIManager.I.pachinko3.pck.Equals(UIManager.I.pachinko2.pck));
		#endregion

		CameraScroller.MoveCamera(-10.04f, true);

		pachinkoTimer = 10f;
		while (sp_bubble.Count > 0 && pachinkoTimer > 0 && !AllBonusGet())
		{
			sp_bubble.Update();
			pachinkoTimer -= Time.deltaTime;

			yield return new WaitForEndOfFrame();
		} 

		if (AllBonusGet()) Globals.I.putyourhandsup.val++;

		pachinkoOver = true;

		yield return null;
	}

	/// <summary>
	/// A slot counts as done once its Touched value reaches 1 or it holds no bonus.
	/// </summary>
	bool AllBonusGet()
	{
		bool one = (UIManager.I.pachinko1.pck.Touched.value >= 1f 
			|| UIManager.I.pachinko1.pck.bonus == Enums.eBonus.None);

		bool two = (UIManager.I.pachinko2.pck.Touched.value >= 1f 
			|| UIManager.I.pachinko2.pck.bonus == Enums.eBonus.None);

		bool three = (UIManager.I.pachinko3.pck.Touched.value >= 1f 
			|| UIManager.I.pachinko3.pck.bonus == Enums.eBonus.None);

		return one && two && three;
	}

	/// <summary>
	/// Places the four bumpers at random x within ±160 and random scale 70–120, stacked downward.
	/// Each lower bumper's y range depends on the scale of the bumper above it, e.g. bumper 0 scale
	/// 100 gives bumper 1 a y between -720 and -650. Min/Max keep the range bounds ordered.
	/// </summary>
	void ChangeBumper()
	{
		float s = Random.Range(70f, 120f);
		Bumpers[0].localPosition = new Vector3(Random.Range(-160f, 160f), Random.Range(-520f, -330f));
		Bumpers[0].localScale = new Vector3(s, s, s);

		float miny = Mathf.Min(-720, -530 - (s + 20f));
		float maxy = Mathf.Max(-720, -530 - (s + 20f));

		Bumpers[1].localPosition = new Vector3(Random.Range(-160f, 160f), Random.Range(miny, maxy));
		s = Random.Range(70f, 120f);
		Bumpers[1].localScale = new Vector3(s, s, s);
	
		miny = Mathf.Min(-920, -730 - (s + 20f));
		maxy = Mathf.Max(-920, -730 - (s + 20f));
	
		Bumpers[2].localPosition = new Vector3(Random.Range(-160f, 160f), Random.Range(miny, maxy));
		s = Random.Range(70f, 120f);
		Bumpers[2].localScale = new Vector3(s, s, s);
	
		maxy = Mathf.Max(-1100, -930 - (s + 20f));
	
		Bumpers[3].localPosition = new Vector3(Random.Range(-160f, 160f), Random.Range(-1100, maxy));
		s = Random.Range(70f, 120f);
		Bumpers[3].localScale = new Vector3(s, s, s);
	}
	#endregion

	#region BUBBLE_COMPONENT

	#region ManageMalus
	protected override void ManageMalus()
	{
		// Malus handling is suspended while pachinko runs.
		if (pachinko != null) return;
		else
			base.ManageMalus();
	}
	#endregion

	#region ManageBonus
	protected override void ManageBonus(bool isOk)
	{
		base.ManageBonus (isOk);
	}
	#endregion
	
	#region BonusRatio
	/// <summary>
	/// Builds a list with 30 entries for ZapColor, 30 for Afro and 25 for MoreTime, counting only
	/// enabled bonuses, and picks one entry at random. With all three enabled, ZapColor comes up 30
	/// times in 85. MostColorStays is never rolled here.
	/// </summary>
	protected override Enums.eBonus GetBonusRatio()
	{
		float weightZap = 30f;
		float weightAfro = 30f;
		float weightMore = 25f;
		
		var retval = new List<Enums.eBonus>();

		if (available_bonus.Contains(Enums.eBonus.ZapColor)) for (int i = 0; i < weightZap; i++) retval.Add(Enums.eBonus.ZapColor);
		if (available_bonus.Contains(Enums.eBonus.Afro)) for (int i = 0; i < weightAfro; i++) retval.Add(Enums.eBonus.Afro);
		if (available_bonus.Contains(Enums.eBonus.MoreTime)) for (int i = 0; i < weightMore; i++) retval.Add(Enums.eBonus.MoreTime);

		return retval[Random.Range(0, retval.Count)];
	}
	#endregion

	#region IceComponent
	/// <summary>
	/// Waits for bubbles, then loops while the game plays. Frozen bubbles are capped at 60% of live
	/// bubbles rounded up, e.g. 12 bubbles allow 8. With none frozen, one random bubble freezes.
	/// With one frozen, two more freeze, and three with more. Ice spreads from a random frozen
	/// bubble to a neighbour, falling back to a random bubble when its neighbours are all frozen or
	/// dead. Each round ends with a 5-second wait.
	/// </summary>
	protected IEnumerator IceManager()
	{	
		while (sp_bubble.Root.transform.childCount == 0) yield return new WaitForEndOfFrame();

		int c = 1;
		while (true)
		{
			while (!GameScript.Playing) {
				yield return new WaitForEndOfFrame();
			}

			int tc = Mathf.CeilToInt(sp_bubble.Count * 60f / 100f);

			while (iced.Count >= tc)
			{
				yield return new WaitForEndOfFrame();

				tc = Mathf.CeilToInt(sp_bubble.Count * 60f / 100f);
			}

			while (sp_bubble.Root.transform.childCount == 0) yield return new WaitForEndOfFrame();

			int toadd = iced.Count == 0 ? 1 : iced.Count == 1 ? 2 : 3;
			c = Mathf.Max(toadd,1);

			if (iced.Count == 0)
			{
				int keeper = 0;
				Bubble _toIce;
				do {
					_toIce = sp_bubble.Root.transform.GetChild(Random.Range(0, sp_bubble.Count)).GetComponent<Bubble>();
					// Random picks are capped at about 500 tries so the loop always ends.
					if (!_toIce.frozen && !_toIce.dead) break;
					keeper++;
				} while (keeper <= 500);
				
				c = 1;
				
				_toIce.frozen = true;
				iced.Add(_toIce);
			}
			else 
			{
				for (int i = 0; i < toadd; i++)
				{
					int keeper = 0;
					Bubble source;
					do {
						source = iced[Random.Range(0, iced.Count)];			
					} while (source == null || source.dead);

					// Spreading stops this round when every bubble is already frozen or the source
					// has no neighbours.
					if (iced.Count >= sp_bubble.Count) break;
					if (source.Neighbour() == 0) break;
					keeper = 0;

					Bubble _toIce;
					if (source.IcedNeighbour() + source.DeadNeighbour() == source.Neighbour())
					{
						do {
							_toIce = sp_bubble.Root.transform.GetChild(Random.Range(0, sp_bubble.Count)).GetComponent<Bubble>();
							if (_toIce != null && !_toIce.frozen && !_toIce.dead) break;
							keeper++;
						} while (keeper <= 500);
					}
					else 
					{
						do {
							_toIce = source.SpreadIce();
							if (source.Neighbour() <= 0 || (_toIce != null && !_toIce.frozen && !_toIce.dead)) break;
							keeper++;
						} while (keeper <= 500);
					}

					keeper = 0;
					if (_toIce == null)
					{
						do {
							_toIce = sp_bubble.Root.transform.GetChild(Random.Range(0, sp_bubble.Count)).GetComponent<Bubble>();
							if (_toIce != null && !_toIce.frozen && !_toIce.dead) break;
							keeper++;
						} while (keeper <= 500);
					}
					// No unfrozen living bubble was found, so nothing more freezes this tick.
					if (_toIce == null || _toIce.frozen || _toIce.dead) break;
					
					_toIce.frozen = true;
					iced.Add(_toIce);
				}
			}

			yield return new WaitForSeconds(5f);

			c++;
		}
	}
	#endregion

	#region FeedbackComponent
	/// <summary>
	/// Creates a 150×150 star feedback next to the bubble root at world position p and hands its
	/// local position and the value s to FeedbackScript.
	/// </summary>
	protected void InstantiateStar(int s, Vector3 p)
	{
		GameObject star = Instantiate(starsPref);
		RectTransform trans = star.GetComponent<RectTransform>();
		trans.SetParent(sp_bubble.Root.transform.parent);
		trans.localScale = Vector3.one;
		trans.position = p;
		trans.sizeDelta = new Vector2(150, 150);
		star.GetComponent<FeedbackScript>().Set(trans.localPosition, s, true);
	}
	#endregion

	#region TUTORIAL
	/// <summary>
	/// Makes sure a hint exists before tutorial step 0. If none does, the first bubble with at
	/// least two neighbours recolours its surroundings, and the hint is shown again.
	/// </summary>
	void ShowFirstTuto()
	{
		if (!DisplayHint())
		{
			ClearHint();
			Bubble[] all = sp_bubble.Root.GetComponentsInChildren<Bubble>();
			foreach(Bubble b in all)
			{
				if (b.Neighbour() >= 2)
				{
					b.SpreadColor();
					break;
				}
			}
			DisplayHint();
		}

		GetComponent<TutoScript>().ShowTuto(0);
	}

	/// <summary>
	/// Outlines in red the first connected group of exactly two bubbles for tutorial step 1. Groups
	/// that do not match have their tagged flag cleared before the next bubble is tried.
	/// </summary>
	void ShowDeadTuto()
	{
		Bubble[] all = sp_bubble.Root.GetComponentsInChildren<Bubble>();
		foreach(Bubble b in all)
		{
			List<Bubble> res = b.SpreadCollision();
			if (res.Count == 2)
			{
				foreach(Bubble bb in res)
				{
					bb.outlined = true;
					bb.OutlineBubble.GetComponent<SpriteRenderer>().color = Color.red;
					bb.OutlineEyes.transform.GetChild(0).GetComponent<SpriteRenderer>().color = Color.red;
					bb.OutlineEyes.transform.GetChild(1).GetComponent<SpriteRenderer>().color = Color.red;
				}
				break;
			}
			else
			{
				res.ForEach(other => other.tagged = false);
			}
		}

		GetComponent<TutoScript>().ShowTuto(1);
	}

	void ShowMedTuto()
	{
		Medicine m = FindObjectOfType<Medicine>();
		// If no medicine is on the board, one is created and gotMed is set, so step 2 always has a
		// target.
		if (m == null) { BonusFactory.Create(Enums.eBonus.Med); gotMed = true; m = FindObjectOfType<Medicine>(); }

        m.outlined = true;
		// Moves the tutorial from the bubble step to the medicine step, which blocks bubble
		// clicks.
		check_bubble = false;
		check_medicine = true;

		GetComponent<TutoScript>().ShowTuto(2);

		Bubble[] bubbles = sp_bubble.Root.GetComponentsInChildren<Bubble>();
		List<Bubble> _bubbles = new List<Bubble>(bubbles);
		List<Bubble> deads = _bubbles.FindAll(b => { return b.dead; });
		foreach(Bubble b in deads)
		{
			b.outlined = false;
		}
	}

	/// <summary>
	/// Ends the scripted tutorial, handing control back to the normal Gameloop, and drops 10 more
	/// bubbles.
	/// </summary>
	void ShowLastTuto()
	{
		GetComponent<TutoScript>().ShowTuto(3);
		first_tuto = false;
		StartCoroutine(spawn_routine = SpawningBubble(10));
	}

	protected override void CheckBlockingSituation()
	{
		// Blocking situations are not checked during the tutorial or pachinko.
		if (first_tuto || pachinko != null) return;
		base.CheckBlockingSituation();
	}
	#endregion
	#endregion

	#region BUBBLE_OVERRIDE
	protected override IEnumerator SpawningBubble(int howMuch = 0)
	{
		// No spawn happens during pachinko, or during the tutorial after its single drop.
		if (first_tuto && tuto_dropped) yield break;
		if (pachinko != null) yield break;

		yield return base.SpawningBubble(howMuch);

		if (goal == Enums.eGoal.Trophy && firstdrop)
		{
			// With trophyMax 1, Random.Range(1, 1) yields 1, so one trophy is scheduled one second
			// later and the counter reaches the cap.
			int count = Random.Range(1, trophyMax);
			for(int i = 0; i < count; i++)
			{
				Invoke("InstantiateTrophy", 1f);
				_instantiateTrophies++;
			}
		}

		if (first_tuto) 
		{
			yield return new WaitForSeconds(2f);
			ShowFirstTuto();
		}

		firstdrop = false;
		
		if (FeatureChecker.IceOn())
		{
			// tuto_dropped is set only in levels with ice, so only there are later tutorial spawns
			// skipped.
			if (first_tuto) tuto_dropped = true;
		}
	}

	public override Enums.eBBColor ColorAssignation ()
	{
		return base.ColorAssignation();
	}

	#region CheckHitBubble
	public override void CheckHitBubble(RaycastHit2D hit)
	{
		// Tutorial clicks accept only outlined bubbles. A group under 3 dies and leads to the
		// medicine step. A group of 3 or more explodes, counts a combo, and leads to the
		// dead-bubble step one second later.
		if (first_tuto && check_bubble)
		{
			Bubble b = hit.collider.GetComponent<Bubble>();
			if (b == null)
			{
				b = hit.collider.GetComponentInParent<Bubble>();
				if (b == null) return;
			}

			if (check_bubble && !b.outlined) return;
			
			GetComponent<TutoScript>().CloseTuto();
			
			List<Bubble> res = b.SpreadCollision();
			BBCount = res.Count;
			CalculScore(res.Count, hit.point);
			
			if (BBCount < 3){
				foreach(Bubble bbb in res)
				{
					bbb.dead = true;
					bbb.outlined = false;
				}
				
				gotDead = true;
				SoundEventManager.I.PlayMulti(AudioCollection.I.bubble_death);
				ShowMedTuto();
				check_bubble = false;
			}
			else
			{	
				foreach(Bubble bb in res)
				{
					bb.Explode(false);
				}
				
				combo++;
				Invoke("ShowDeadTuto", 1f);
                AudioCollection.PlayBubble();
			}
			
			return;
		}
		else
		{
			// Bubble clicks are ignored while the medicine step waits.
			if (check_medicine) return;
			
			base.CheckHitBubble(hit);
			
			// After the base click, BBCount holds the group size: 3 or more adds a combo, and
			// requiredBB or more adds a chain. For example, with requiredBB 6 a group of 7 adds to
			// both.
			if (BBCount >= 3)
			{
				combo++;
			}
			
			if (BBCount >= requiredBB) 
			{
				chainCount++;
			}
		}
	}

	/// <summary>
	/// Scores group size times a multiplier: 10 from 35, 5 from 25, 2 from 15, else 1. A pending
	/// triple bonus adds 3 once and is consumed, e.g. 27 bubbles give 27×5=135, or 27×8=216 with
	/// the triple.
	/// </summary>
	protected override void CalculScore(int c, Vector2 p)
	{
		int mult = 1;
		
		if (c >= 35) mult = 10;
		else if (c >= 25) mult = 5;
		else if (c >= 15) mult = 2;
		else if (c >= 5) mult = 1;

		// BONUS
		if (gotTriple) {
			mult += 3; 
			gotTriple = false;
		}
		
		score += (c * mult);
	}
	#endregion	

	public override void CheckHitBonus(RaycastHit2D hit, bool onlymed = false)
	{
		// In the medicine step only a Med bonus is accepted; it closes the tutorial panel and
		// schedules the last step. In the bubble step bonus clicks are ignored.
		if (first_tuto && check_medicine)
		{
			AbstractBonusMalus amb = hit.collider.GetComponent<AbstractBonusMalus>();
			if (amb == null || amb.type != Enums.eBonus.Med) return;
			
			check_medicine = false;
			GetComponent<TutoScript>().CloseTuto();
			Invoke("ShowLastTuto", 1f);
		}
		else if (first_tuto && check_bubble)
		{
			return;
		}

		// During pachinko the base call runs with onlymed set.
		base.CheckHitBonus(hit, pachinko != null);
	}

	public override void CheckBubble()
	{
		// Bubble checks are suspended while pachinko runs.
		if (pachinko != null) return;
		base.CheckBubble();
	}

	
	#endregion

	public override void ShowTuto()
	{
		// Tutorials cover levels 0–9 and show once per Init. Level 0 restarts the scripted
		// tutorial; other levels show their level panel.
		if (Globals.level_id > 9 || tuto_showed) return;

		tuto_showed = true;
		if (Globals.level_id == 0) {
			first_tuto = true;
			check_bubble = true;
			check_medicine = false;
		}
		else GetComponent<TutoScript>().ShowTutoLevel(Globals.level_id);
	}
}
