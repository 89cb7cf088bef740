/*
 * Scene-level controller, found once by type and cached, that starts Challenge or Arcade games and
 * drives the active AbstractMode. StartChallenge and StartArcade set the mode and goal in Globals
 * and call NewGame. NewGame picks the matching mode component on this GameObject, resets the flags
 * and calls Init. Update then calls Gameloop each frame while started and neither paused nor over,
 * and turns Win, Lost, Over and Pachinko results into end screens, ad offers or pachinko. Static
 * helpers let ad callbacks resume play with extra time or fewer bubbles.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Enums;

public class GameScript : MonoBehaviour
{
	private static GameScript _i 	= null;
	private int _retryFromLost;

	public GameObject	StarPrefab;
    public GameObject   spawnroot;

	private AbstractMode mode;
	private bool started = false;
	private bool over = false;
	private bool paused = false;
	private bool pachinko = false;
	private bool videoWatched = false;

	private CommonAnalytics.LevelIdentifier toTrack;

	public static GameScript I
	{
		get
		{
			if (_i == null)
				_i = UnityEngine.Object.FindObjectOfType<GameScript>();
			return _i;
		}
	}

	public static AbstractMode Mode
	{
		get
		{
			return I.mode;
		}
	}
	/// <summary>
	/// Reports true when no GameScript exists in the scene.
	/// </summary>
	public static bool Playing
	{
		get
		{
            if (I == null)
                return true;
			return !I.over && !I.paused && !I.pachinko;
		}
	}
	public static int retryFromLost
	{
		get{ return I._retryFromLost;}
		set{ I._retryFromLost = value;}
	}
	public static CommonAnalytics.LevelIdentifier Tracking
	{
		get{ return I.toTrack;}
	}

	// Use this for initialization
	void Start()
	{
		UIManager.I.HomeUI.SetActive(true);
	}

	public void StartChallenge()
	{
		// Pack and level are sent to analytics counted from one.
		toTrack = new CommonAnalytics.ModePackLevel("Challenge", Globals.I.current_pack + 1, Globals.I.level + 1);
		CommonAnalytics.TrackNewGame(toTrack);
		Globals.I.mode = eGameMode.Classic;
		// Levels below 8 use the Combo goal, level 8 uses Points, and later levels use Trophy.
		if (Globals.level_id < 8) {
			Globals.I.challenge_mode = eGoal.Combo;
		} else {
			Globals.I.challenge_mode = (Globals.level_id == 8) ? eGoal.Points : eGoal.Trophy;
		}
		NewGame();
	}
	public void StartArcade()
	{
		// Arcade costs 2 tickets. With fewer, a ticket ad is offered if one is ready, otherwise
		// the info panel opens, and no game starts.
		if (Globals.I.tickets.GetCount() < 2) {
			if(UnityAdsManager.I.isUnityAdsReadyTicket())
			{
				UnityAdsManager.I.AskForTickets();
			}
			else
			{
				UIManager.I.InfoUI.SetActive(true);
			}
			return;
		}
		toTrack = new CommonAnalytics.Mode("Arcade");
		CommonAnalytics.TrackNewGame(toTrack);
		Globals.I.tickets.Spend (2);

		Globals.I.mode = eGameMode.Arcade;

		NewGame();
	}

	public void NewGame()
	{
		// Any mode other than Classic or Arcade leaves the previous mode component in place.
		switch (Globals.I.mode) {
		case eGameMode.Classic:
			mode = GetComponent <Classic> ();
			break;
		case eGameMode.Arcade:
			mode = GetComponent<Arcade> ();
			break;
		}
		over = false;
		paused = false;
		pachinko = false;
		videoWatched = false;
		BonusFactory.StaticClean ();
		UIManager.NewGame ();
		mode.Init (StarPrefab);
		started = true;

		AudioCollection.StartMusicGame ();
		AudioCollection.StopMusicDisco ();
        AudioCollection.I.StopMusicMenu();

	}

	public void Restart()
	{
		
	}

	// Update is called once per frame
	void Update()
	{
		if (paused || over || ! started)
			return;

		switch (mode.Gameloop ()) {
		case eGameState.Win:
			Win();
			break;
		case eGameState.Lost:
			paused = true;
			// A lost game can be continued once through an ad. Without an ad or after a continue,
			// the game ends at once.
			if (!videoWatched && UnityAdsManager.I.isUnityAdsReady ()) {
					UnityAdsManager.I.AskForMoretime ();
			} else {
				Lost ();
			}
			break;
		case eGameState.Over:
			paused = true;
			// The threshold uses integer arithmetic: a best score of 500 gives 100. Scores below
			// it finish at once; otherwise there is a one-in-three chance of an arcade ad offer if
			// one is ready.
			int treshold = (20 * Globals.I.bestScore.val) / 100;
			if (Mode.score < treshold) {			
				Finished ();
			} else {
				int choice = UnityEngine.Random.Range (0, 3);
				if (choice == 0 && UnityAdsManager.I.isUnityAdsReady()) {
					UnityAdsManager.I.AskForArcade();
				} else {
					Finished ();
				}
			}
			break;
		case eGameState.Pachinko:
			retryFromLost = 0;
			// This flag makes Playing false, but Update keeps calling Gameloop because it checks
			// only paused, over and started.
			pachinko = true;
			break;
		default:
	
			break;
		}
	}

	public void Pause(bool p)
	{
		if (!started || over) {
			return;
		}
		
		UIManager.Pause (p);
		// Unpausing still leaves the game paused while the tutorial panel is open on any level but
		// 0.
		paused = p || (UIManager.I.TutoUI.activeSelf && Globals.I.level != 0);		

		if (p) {
			AudioCollection.FadeVolumeIG (0.25f, 0.0f, false, false);
			CommonAnalytics.TrackPause(toTrack);
		} else {
			CommonAnalytics.TrackPauseResume(toTrack);
			AudioCollection.FadeVolumeIG (1.0f, 0.0f, false, false);
		}
		
	}

	public void Finished()
	{
		over = true;
		CommonAnalytics.TrackGoodJob(toTrack);
		UIManager.Finished ();
		mode.PlayDefeat ();
	}
	public void Win()
	{
		CommonAnalytics.TrackGoodJob(toTrack);
        Globals.I.boogie.val++;
		Globals.I.partyrocker.val++;
		Globals.I.groovytour.val++;

		over = true;
		// lastUnlocked never decreases when an earlier level is replayed.
		Globals.I.lastUnlocked.val = Mathf.Max (Globals.level_id + 1, Globals.I.lastUnlocked.val);
		Globals.I.finished_level [Globals.level_id] = true;
		UIManager.Win ();
	}
	public void Lost()
	{
		CommonAnalytics.TrackGameOver(toTrack);
		// A loss resets the three streak counters that Win increments.
		Globals.I.boogie.val = 0;
		Globals.I.partyrocker.val = 0;
		Globals.I.groovytour.val = 0;
		over = true;
		mode.PlayDefeat ();
		UIManager.Lost ();


	}

	public void ResetRow()
	{
		Globals.I.boogie.val = 0;
		Globals.I.partyrocker.val = 0;
		Globals.I.groovytour.val = 0;
	}

	public static void TriggerWin()
	{
	}
	public static void Stop()
	{
		I.started = false;
		I.mode.CleanLevel ();
		AudioCollection.StopMusicDisco ();
		AudioCollection.StopMusicGame ();
	}
	public static void ShowingTuto()
	{
		I.paused = true;
	}

	public void OpenPachiko()
	{
		mode.OpenPachinko ();
	}

	public void HideSpawn()
	{
		spawnroot.SetActive (false);
	}

	public void ShowSpawn()
	{
		spawnroot.SetActive (true);
	}

	/// <summary>
	/// Marks the ad as used, adds 30 seconds through the timer property so the UI updates, and
	/// resumes play.
	/// </summary>
	public static void ContinueMoreTime()
	{
		I.videoWatched = true;
		Mode.timer += 30f;
		I.paused = false;
	}
	public static void DeleteSomeBubble()
	{
		I.videoWatched = true;
		I.paused = false;

		Mode.DeleteSomeBubble ();
		// The cast throws unless the current mode is Arcade.
		var arcadeMode = (Arcade)Mode;
		arcadeMode.Line.SetActive (true);
	}
    public static void sLost()
    {
        I.Lost();
    }
    public static void sFinish()
    {
        I.Finished();
    }
	public void ShowTuto()
	{
		mode.ShowTuto ();
	}

	public static void AddTrophies()
	{
		var classicMode = (Classic)Mode;
		classicMode.trophyCount++;
	}

	public static bool InPachinko()
	{
		// Arcade is never in pachinko. Any other mode is cast to Classic and counts as in pachinko
		// while its pachinko field is set.
		if (Mode.GetType().Equals (typeof(Arcade)))
			return false;
		
		var classicMode = (Classic)Mode;
		return classicMode.pachinko != null;
	}

  
    public static void AddTimer()
    {
        Mode.timer++;
    }
	void OnApplicationPause (bool statut)
	{
        if (mode == null)
            return;

        // Nothing happens while the ad panel is showing.
        if (UnityAdsManager.I.pan.activeSelf)
        {
            return;
        }

        // Pauses only when called with a false status and the game is neither over nor in
        // pachinko.
        if (!over && !pachinko && !statut)
            Pause(true);
       
	}

}
