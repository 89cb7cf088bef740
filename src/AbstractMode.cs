/*
 * Runs one bubble-popping game mode: Init resets all state and builds a 120-slot bubble spawner,
 * then GameScript calls Gameloop once per frame. Gameloop turns a left click into CheckHitBubble,
 * CheckHitBonus and CheckBubble, in that order. It also advances the feature timers that
 * ManageMalus turns into squares, speakers, colour bombs and inflating bubbles, refills an empty
 * board and shows a hint after five idle seconds. Pops feed CalculScore and ManageBonus, and
 * CheckBlockingSituation runs one second later to add bubbles or clear a colour when no chain can
 * be popped. The timer, score and advance properties push each new value to UIManager, so writes
 * should go through them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Enums;
using System;
using Malus;

public abstract class AbstractMode : MonoBehaviour
{
	public List<eBonus>			available_bonus;

	public List<eBBColor> available_color;

	public Collider2D			Gate;
	
	protected float _startTimer;
	protected float _timer;
	protected int _score;
	/// <summary>
	/// Each write sends the new value together with _startTimer to the UI, so _startTimer should
	/// hold the starting duration before the first write.
	/// </summary>
	public float timer
	{
		get { return _timer;}
		set
		{
			_timer = value;
			UIManager.SetTimer(value, _startTimer);
		}
	}
	public int score
	{
		get { return _score;}
		set
		{
			_score = value;
			UIManager.SetScore(_score);
		}
	}
	protected float _advance;
	protected float advance
	{
		get { return _advance;}
		set
		{
			_advance = value;
			UIManager.SetAdvancementGoal(_advance);
		}
	}
    protected bool _gotdead;
    /// <summary>
    /// Only the first true write spawns a Med bonus. gotMed then blocks further Med spawns until
    /// CheckHitBonus uses a Med and clears both flags.
    /// </summary>
    public bool gotDead
    {
        get { return _gotdead; }
        set
        {
            _gotdead = value;
			if (_gotdead && !gotMed)
			{
				BonusFactory.Create(eBonus.Med);                
				gotMed = true;
			}
        }
    }

    public GameObject Line;

	protected bool gotMed = false;
	protected bool gotTriple = false;
	protected int maxBubble;
	protected int _tap;
	/// <summary>
	/// Each spawned bubble takes the next depth value in turn. Only Init resets the counter to 0.
	/// </summary>
	public  static int		bbDepth;

	public Spawner<Bubble> sp_bubble;
	/// <summary>
	/// Holds the running SpawningBubble coroutine, or null when none is running. Gameloop updates
	/// the spawner only while this is null.
	/// </summary>
	protected System.Collections.IEnumerator spawn_routine = null;
	protected GameObject starsPref;

	protected float startIce = 0;
	protected System.Collections.IEnumerator IceRoutine;
	protected List<Bubble> iced = null;

	protected int		spawn_bonus;
	protected int		next_bonus;
	protected float		spawn_colorBomb;
	protected float		spawn_speakers;
	protected float		spawn_squares;
	protected float		spawn_inflating;
	protected float		next_inflating;
    protected float     _fullTime;

	protected bool		first_speaker;
	protected bool		first_bomb;
	protected bool		first_inflating;

    protected bool       tuto_showed = false;

	protected int		spawn_explosive;
	protected int       chain_need = 3;

	protected float inactivity;
	protected List<float> last_five_combo;

	public IEnumerator cameraRoutine = null;

	protected int BBCount = 0;

	protected List<Bubble> highlighted;
	
	// Use this for initialization
	public virtual void Init(GameObject s)
	{
		// Integer Random.Range excludes its upper bound, so next_bonus starts between 2 and 5. The
		// float range for next_inflating runs from 2 to 8 seconds.
		available_color = new List<eBBColor> { eBBColor.Blue, eBBColor.Green, eBBColor.Purple, eBBColor.Red, eBBColor.Yellow };
		bbDepth = 0;
		UIManager.SetModeUI ();
        CameraScroller.SetToZero ();
        // The old spawn coroutine must be stopped and CleanLevel must run before the new Spawner
        // exists, because CleanLevel destroys the current spawner's Root.
        if (spawn_routine != null) 
		{
			StopCoroutine (spawn_routine);
		}
		spawn_routine = null;
        CleanLevel ();
		sp_bubble = new Spawner<Bubble> (120, Globals.I.BubblePrefab);
		
		starsPref = s;

		_tap = 0;

		spawn_bonus = 0;
		next_bonus = UnityEngine.Random.Range(2, 6);
		spawn_squares = 0f;
		spawn_speakers = 0f;
		spawn_colorBomb = 0f;
		spawn_inflating = 0f;
		next_inflating = UnityEngine.Random.Range (2f, 8f);

		// Writing false through the property spawns nothing. gotMed is cleared on the next line,
		// so the first death of the new game can spawn a Med again.
		gotDead = false;
		gotMed = false;
		first_bomb = false;
		first_speaker = false;
		first_inflating = false;
		spawn_explosive = 0;
		highlighted = new List<Bubble> ();
        inactivity = 0f;
        last_five_combo = new List<float>();
	}
	
	/// <summary>
	/// DestroyImmediate is used so that FindObjectsOfType calls made later in the same frame no
	/// longer see the old bubbles, bonuses and squares.
	/// </summary>
	public virtual void CleanLevel()
	{
		if (sp_bubble != null && sp_bubble.Root != null)
		{
			DestroyImmediate(sp_bubble.Root);
		}

		AbstractBonusMalus[] bm = FindObjectsOfType <AbstractBonusMalus> ();
		for (int i = bm.Length - 1; i >= 0; i--)
		{
			DestroyImmediate(bm[i].gameObject);
		}


		Square[] sq = FindObjectsOfType <Square> ();
		for (int i = sq.Length - 1; i >= 0; i--)
		{
			DestroyImmediate(sq[i].gameObject);
		}
	}
	
	/*
	 * Return Win, Lost or Normal
	 */
	public virtual eGameState Gameloop()
	{
        // The idle time resets on every click. Once five seconds pass with no hint shown, a hint
        // is displayed.
        inactivity += Time.deltaTime;

		// take input on bubble if left clic
		if ( Input.GetMouseButtonDown(0))
		{
			// A raycast with a zero direction returns the collider under the click point.
			// Colliders whose names contain "Scroll" or "box" are skipped, but the click still
			// resets inactivity and clears the hint.
			Vector2 vec1 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            RaycastHit2D hit = Physics2D.Raycast(vec1, Vector2.zero);
            if (hit.collider != null && !hit.collider.name.Contains("Scroll") && !hit.collider.name.Contains("box"))
            {
                CheckHitBubble(hit);
                CheckHitBonus(hit);
                CheckBubble();
            }
            inactivity = 0f;
			ClearHint();
		}

		// moving bubbles down for simulating 'destruction'
		if (spawn_routine == null)
		{
			// While a spawn coroutine runs, the spawner is not updated here, because
			// SpawningBubble calls Update after each bubble.
			sp_bubble.Update ();
		}
		
		// count for creating squares
		if (FeatureChecker.SquareBlocOn())
			spawn_squares += Time.deltaTime;
		
		// count for creating speaker
		if (FeatureChecker.SpeakersOn())
			spawn_speakers += Time.deltaTime;
		
		// count for ColorBomb
		if (FeatureChecker.ColorBombOn())
		{
			spawn_colorBomb += Time.deltaTime;
		}	
		// count for Inflating
		if(FeatureChecker.InflatingSizeOn())
			spawn_inflating += Time.deltaTime;
		
		
		ManageMalus ();
				
		// SpawningBubble caps the request of 50 so the board holds at most 100 bubbles.
		if (sp_bubble.Count == 0)
			StartCoroutine(spawn_routine = SpawningBubble(50));
			
		if (inactivity >= 5f && highlighted.Count == 0)
			DisplayHint ();

		return eGameState.Normal;

	}
	
	/// <summary>
	/// A click has one of three outcomes. If any speaker is blinking, the whole chain is marked
	/// dead and scores nothing. If the bubbles plus the bombs they touch number fewer than
	/// chain_need, the bubbles die without popping. Otherwise the chain scores and explodes.
	/// ManageBonus counts only BBCount, the number of bubbles, so a pop of 2 bubbles and 1 bomb
	/// explodes but does not advance the bonus counter.
	/// </summary>
	public virtual void CheckHitBubble(RaycastHit2D hit)
	{		
		Bubble bb = hit.collider.GetComponent<Bubble>();
		
		BBCount = 0;
		
		if (bb == null)
		{
			bb = hit.collider.GetComponentInParent<Bubble>();
			if (bb == null)
			{
				return;
			}
			
		}

		if (bb.frozen)
			return;

		List<Bubble> nb = bb.SpreadCollision ();
		BBCount = nb.Count;
		// Colour bombs touching any bubble in the chain are collected once each, even when several
		// chain bubbles touch the same bomb.
		List<ColorBomb> cb = new List<ColorBomb>();
		foreach(Bubble b in nb)
		{
			List<ColorBomb> bomb = b.SpreadBomb();
			foreach(ColorBomb cc in bomb)
			{
				if(!cb.Contains(cc))
					cb.Add(cc);
			}
		}
		
		if (CheckSpeakers ())
		{
			foreach (Bubble b in nb)
			{
				b.dead = true;
			}
			gotDead = true;
			BBCount = 0;
		}
		else if (nb.Count + cb.Count < chain_need)
		{	
			foreach (Bubble b in nb)
			{
				// Frozen or painted bubbles in a short chain are left alive.
				b.dead = (true && (!b.frozen && !b.painted));
				SoundEventManager.I.PlayMulti (AudioCollection.I.bubble_death, 0f);
			}
			gotDead = true;
		}
		else
		{
			bool checking = false;
			
			CalculScore (nb.Count, hit.point);
			foreach(ColorBomb c in cb)
			{
				c.DeleteMe();
			}
			if (nb.Count >= 10)
            {
                Globals.I.crowddrawer.val++;
            }
			
			foreach (Bubble b in nb)
			{
				// Frozen bubbles next to a popped bubble are thawed, removed from the iced list
				// and exploded, and the iced sound plays once afterwards.
				List<Bubble> frozenBB = b.SpreadIceCollison();
				foreach(Bubble inf in frozenBB)
				{
					checking = true;
					inf.frozen = false;
                    Globals.I.warmup.val++;
                    if (iced != null)
						iced.Remove(inf);
					inf.Explode();
				}
				b.Explode();
			}
            // Keeps the times of the last five successful pops. For example, pops at 10, 11, 12,
            // 13 and 14.5 seconds span 4.5 seconds, which is within the 5-second limit and
            // increments dancingFinger.
            last_five_combo.Add(Time.timeSinceLevelLoad);
            if (last_five_combo.Count > 5)
                last_five_combo.RemoveAt(0);
            if (last_five_combo.Count == 5 && (last_five_combo[4] - last_five_combo[0]) <= 5f)
            {
                Globals.I.dancingFinger.val++;
            }
			if (checking)
				SoundEventManager.I.Play (AudioCollection.I.bubble_iced, 0f);

			AudioCollection.PlayBubble();
		}
		ManageBonus(BBCount >= chain_need);
		
		// After every click, each colour bomb in the scene is updated. Any bomb whose UpdateMe
		// returns true then fires on the spawner.
		ColorBomb[] colorbombs = FindObjectsOfType<ColorBomb>();
		foreach(ColorBomb c in colorbombs)
		{
			// trigger colorbomb explosion
			if(c.UpdateMe())
				c.ClickMe(sp_bubble);
		}	
		// The check that the board still has a legal move is delayed by one second, giving
		// explosions and spawns time to settle.
		Invoke ("CheckBlockingSituation",1f);
	}
    
	/// <summary>
	/// The multiplier is 10 from 35 bubbles, 5 from 25 and 2 from 15. Chains of 5 to 14 keep a
	/// multiplier of 1 but show a feedback star worth 10. A pending triple adds 3 and is used up;
	/// an active Disco adds another 3. For example, 20 bubbles with a triple score (2+3)*20 = 100.
	/// </summary>
	protected virtual void CalculScore(int c, Vector2 p)
	{
		int multi = 1;
		if (c >= 35)
			multi = 10;
		else if (c >= 25)
			multi = 5;
		else if (c >= 15)
			multi = 2;
		else if (c >= 5)
			InstantiateScore (10, p);
			
		if (gotTriple)
		{
			multi += 3;
			gotTriple = false;
		}

		if (FindObjectOfType<Disco>())
			multi += 3;

		score += c * multi;
	}

	/// <summary>
	/// The star is parented beside the spawner root and placed at the world point. Its resulting
	/// local position is then passed to FeedbackScript.
	/// </summary>
	protected void InstantiateScore(int s, Vector3 p)
	{
		var go = Instantiate(starsPref);
		RectTransform rT = go.GetComponent<RectTransform>();
		rT.SetParent(sp_bubble.Root.transform.parent);
		rT.localScale = Vector3.one;
		rT.position = p;
		rT.sizeDelta = new Vector2(150,150);
		go.GetComponent<FeedbackScript>().Set(rT.localPosition, s, true);
	}

	/// <summary>
	/// With onlymed set, every bonus except Med is ignored. A Med revives every dead bubble and
	/// clears gotDead and gotMed, so a later death can spawn another Med.
	/// </summary>
	public virtual void CheckHitBonus(RaycastHit2D hit, bool onlymed = false)
	{
		AbstractBonusMalus bs = hit.collider.GetComponent<AbstractBonusMalus>();
		
		if(bs == null || (onlymed && bs.type != eBonus.Med))
			return;

		switch(bs.type)
		{
		case eBonus.Med:
			Bubble[] bb = sp_bubble.Root.GetComponentsInChildren<Bubble>();
			List<Bubble> bbl = new List<Bubble>(bb);
			List<Bubble> deads = bbl.FindAll(b => b.dead == true);
			foreach (Bubble b in deads)
			{
				b.dead = false;
				FXManager.Healing (b.transform);
                Globals.I.healer.val++;
			}                
			gotDead = false;
			gotMed = false;
			SoundEventManager.I.Play (AudioCollection.I.bubble_cure, 0f);
			bs.ClickMe ();
			bs.DeleteMe ();
			break;
		case eBonus.MoreTime:
			SoundEventManager.I.Play (AudioCollection.I.bonus_timer, 0f);
			bs.ClickMe();
            Globals.I.moreTimeUsed.val = true;
            break;
		case eBonus.TripleScore:
			gotTriple = true;
			bs.DeleteMe ();
			break;
		case eBonus.Afro:
			bs.ClickMe (sp_bubble);
            Globals.I.afroUsed.val = true;
            break;
		case eBonus.MostColorStays:
			score += bs.ClickMe(sp_bubble);
            Globals.I.mostColorUsed.val = true;
            break;
		case eBonus.ZapColor:
			score += bs.ClickMe(sp_bubble);
            Globals.I.zapUsed.val = true;
            break;
		// Clicking these types does nothing here.
		case eBonus.ColorBomb:
		case eBonus.Speakers:
		case eBonus.Disco:
			break;
		default:
			score += bs.ClickMe(sp_bubble);
			bs.DeleteMe ();
			break;
		}		
	}
	
	public virtual void CheckBubble()
	{
		// The post-increment makes taps 0, 2, 4 and so on each start a spawn of 8 to 14 bubbles,
		// so a refill comes on every other click.
		if (_tap++ % 2 == 0)
		{
			int howMuch = UnityEngine.Random.Range(8, 15);
			StartCoroutine(spawn_routine = SpawningBubble(howMuch));
		}
	}
	
	protected virtual System.Collections.IEnumerator SpawningBubble(int howMuch = 0)
	{
		// The request is capped at room left under 100. For example, 90 live bubbles and a request
		// of 14 give 10. When the board is already at or above 100, the loop does not run.
		howMuch = Mathf.Min(howMuch, 100 - sp_bubble.Count);

		for (int i = 0; i < howMuch; ++i)
		{
			Bubble bb = sp_bubble.Allocate();
			
			bb.WakeMeUp(sp_bubble, bbDepth++, true);			
			bb.bbColor = ColorAssignation();

			sp_bubble.Update();
			// When the feature is enabled, each new bubble has a 20% chance, 0 to 19 out of 100,
			// to be exploding.
			if(FeatureChecker.ExplodingBubbleOn())
			{
				int random = UnityEngine.Random.Range(0, 100);
				if(random < 20)
					bb.exploding = true;
			}
			yield return new WaitForSeconds(0.01f);		
		}
		spawn_routine = null;
		Invoke ("CheckBlockingSituation", 1f);
	}

	
	public virtual eBBColor ColorAssignation()
	{
		// Each currently available colour is equally likely.
		return available_color[UnityEngine.Random.Range(0, available_color.Count)];
	}

	/// <summary>
	/// Returns true when any bubble is above the top edge of the view. Otherwise it returns false
	/// if any bubble is above a quarter of orthographicSize over the camera centre, and true if
	/// none is.
	/// </summary>
	protected bool CheckIfNeedToMoveCam()
	{
		Camera cam = Camera.main;
		bool needMove = false;
		foreach (Transform child in sp_bubble.Root.transform)
		{
			if (child.position.y > cam.transform.position.y + cam.orthographicSize) 
				return true;
			if (child.position.y > cam.transform.position.y + cam.orthographicSize / 4)
				needMove = true;
		}
		return !needMove;	
	}

	/// <summary>
	/// Only bubbles whose collider radius is at least 1.2 count. With none qualifying, the result
	/// stays 0, and LowestBubblePosition below returns 1000 in that case.
	/// </summary>
	public float HighestBubblePosition ()
	{
		float highest = 0f;
		foreach (Transform child in sp_bubble.Root.transform)
		{
			if (child.position.y > highest && child.GetComponent<Bubble>().bbCollider.radius >= 1.2f)
				highest = child.position.y;
		}
		return highest;
	}
	public float LowestBubblePosition ()
	{
		float lowest = 1000f;
		foreach (Transform child in sp_bubble.Root.transform)
		{
			if (child.position.y < lowest && child.GetComponent<Bubble>().bbCollider.radius >= 1.2f)
				lowest = child.position.y;
		}
		return lowest;
	}

	protected virtual void ManageBonus(bool isOk)
	{

		if (available_bonus.Count == 0 || !isOk) return;
				
		// Only successful pops count. Post-increment compares the old count. With next_bonus at
		// 3, the spawn happens on the 5th pop, so bonuses come every 4 to 7 pops (next_bonus is 2
		// to 5).
		if (spawn_bonus++ > next_bonus)
		{
			// get bonus ratio
			if(available_bonus.Count == 1)
			{
				if(available_bonus[0] == eBonus.MostColorStays)
					return;
				BonusFactory.Create(available_bonus[0]);
			}
			else
			{
				eBonus bonus = GetBonusRatio();
			
				if(bonus == eBonus.Disco)
				{
					BonusFactory.Create(eBonus.Disco);
				}
				else if (bonus != eBonus.None)
				{
					// count to limit bonus spawn
					AbstractBonusMalus[] haveBonus = FindObjectsOfType<AbstractBonusMalus>();
					int counting = 0;
					foreach(AbstractBonusMalus c in haveBonus)
					{
						if(c.type == eBonus.Afro || c.type == eBonus.ZapColor || c.type == eBonus.MostColorStays)
							counting ++;
					}
					
					// The limit of three counts Afro, ZapColor and MostColorStays on screen
					// together.
					if(counting < 3) //only 3 afro on screen
					{
						BonusFactory.Create(bonus);
					}
				}
			}
				
			spawn_bonus = 0;
			next_bonus = UnityEngine.Random.Range(2, 6);
		}
		
	}
	/// <summary>
	/// The base mode always offers ZapColor. Subclasses can override this to choose another bonus.
	/// </summary>
	protected virtual eBonus GetBonusRatio()
	{
		return eBonus.ZapColor;
	}
	
	/// <summary>
	/// A square appears every 8 seconds. The first speaker appears after 5 seconds and later ones
	/// every 12. Colour bombs spawn only while fewer than 3 exist, after 5 seconds for the first
	/// one or when none remain, otherwise after 20.
	/// </summary>
	protected virtual void ManageMalus()
	{
		if ( spawn_squares >= 8f)
		{
			BonusFactory.CreateSquare();
			spawn_squares = 0f;
		}

		if ((!first_speaker && spawn_speakers >= 5f) || spawn_speakers >= 12f)
		{
			BonusFactory.Create(eBonus.Speakers);
			spawn_speakers = 0f;
			first_speaker = true;
		}
		
		ColorBomb[] colorbomb_has = FindObjectsOfType <ColorBomb> ();
		if (colorbomb_has.Length < 3) 
		{
			if ((!first_bomb || colorbomb_has.Length == 0) && spawn_colorBomb >= 5f || spawn_colorBomb >= 20f)
			{
				BonusFactory.Create(eBonus.ColorBomb);
				spawn_colorBomb = 0f;
				first_bomb = true;
			}			
		}

		// creating Inflating bubble
		if ((!first_inflating && spawn_inflating >= 5f) || spawn_inflating >= next_inflating)
		{	
			Transform child = sp_bubble.Root.transform.GetChild(UnityEngine.Random.Range(0, sp_bubble.Count));
			int tryingMore = 0;
			// Picks random children until it finds an active bubble that is not already inflating.
			// If 101 tries fail, the last pick is inflated anyway.
			do
			{
				tryingMore++;
				child = sp_bubble.Root.transform.GetChild(UnityEngine.Random.Range(0, sp_bubble.Count));
			}
			while ((!child.gameObject.activeSelf || child.GetComponent<Bubble>().inflating) && tryingMore <= 100);
			Bubble b = child.GetComponent<Bubble>();
			b.inflating = true;
			next_inflating = UnityEngine.Random.Range (2f, 8f);
			spawn_inflating = 0f;
			first_inflating = true;
		}		
	}
		
	/// <summary>
	/// Disabling the Gate collider opens the gate. The camera is moved with 0 unless update is
	/// false.
	/// </summary>
	protected void OpenGate(bool update = true)
	{
		Gate.enabled = false;
		if(update)
			CameraScroller.MoveCamera(0f);
	}

	/// <summary>
	/// Returns true if at least one speaker in the scene is blinking.
	/// </summary>
	protected bool CheckSpeakers()
	{
		Speakers[] sps = FindObjectsOfType <Speakers> ();
		if (sps.Length > 0)
		{
			foreach (Speakers sp in sps)
			{
				if (sp.bliking == true)	return true;
			}
		}
		return false;
	}

	/// <summary>
	/// When go is given, a feedback star worth 10 is shown at its position, whatever the value of
	/// s.
	/// </summary>
	public virtual void AddOnScore(int s, GameObject go = null)
	{
		score += s;
		if (go != null)
			InstantiateScore (10, go.transform.position);
	}
	/// <summary>
	/// When no bubble passes TestSpread, the board is stuck. Below 100 bubbles, 10 to 20 more are
	/// spawned; at 100 or more, a ZapColor bonus is created and fired at once.
	/// </summary>
	protected virtual void CheckBlockingSituation()
	{
		bool platinum = true;
		Bubble[] bubs = sp_bubble.Root.GetComponentsInChildren<Bubble>();
		foreach ( Bubble bub in bubs)
		{
			if (bub.TestSpread()) 
			{
				platinum = false;
			}
		}
		if (platinum)
		{
			if (sp_bubble.Count < 100)
			{
				StartCoroutine( spawn_routine = SpawningBubble(UnityEngine.Random.Range(10,21)));
			}
			else
			{
				BonusFactory.Create(eBonus.ZapColor);
				FindObjectOfType<NukeOneColor>().ClickMe(sp_bubble);
			}
		}
	}

    public virtual void OpenPachinko() {}

	/// <summary>
	/// Hints are not shown during pachinko. The first chain that can be popped is outlined, its
	/// bubbles have tagged cleared, and frozen bubbles are not highlighted.
	/// </summary>
	protected bool DisplayHint()
	{
		if (GameScript.InPachinko ())
			return false;	
		
		ClearHint ();

		Bubble[] bubs = sp_bubble.Root.GetComponentsInChildren<Bubble>();
		foreach (Bubble bub in bubs)
		{
			if (bub.TestSpread()) 
			{
				List<Bubble> nb = bub.SpreadCollision ();
				foreach (Bubble b in nb)
				{
					b.tagged = false;
					if (b.frozen)
						continue;
					b.outlined = true;
					highlighted.Add (b);
				}
				return true;
			}
		}
		return false;
	}
	
	protected void ClearHint()
	{
		// Clears the outline on every highlighted bubble before emptying the list, so Gameloop can
		// show a new hint later.
		highlighted.ForEach (b => b.outlined = false);
		highlighted.Clear ();
	}

	public virtual void ShowTuto()
	{}

	public virtual void PlayDefeat()
	{
		AudioCollection.FadeVolumeIG (0f, 0f, true, false);
		SoundEventManager.I.Play(AudioCollection.I.jingle_game_end, 0f);
	}

	/// <summary>
	/// Bubbles are sorted by ascending local y, then exploded from the top down while i is greater
	/// than c - max. With 30 bubbles, max is 10, so indices 29 down to 21 explode: the nine highest
	/// bubbles.
	/// </summary>
	public virtual void DeleteSomeBubble()
	{
		int max = Mathf.CeilToInt(sp_bubble.Count / 3f);
		List<Bubble> buble = new List<Bubble>(sp_bubble.Root.GetComponentsInChildren<Bubble>());
		buble.Sort(delegate(Bubble b1, Bubble b2) 
		        {
			return (b1.transform.localPosition.y.CompareTo(b2.transform.localPosition.y));
		});
		int c = sp_bubble.Count;
		for (int i = c - 1; i > c - max; i--)
		{
			buble[i].Explode(true);
		}
		sp_bubble.Update();
	}

}
