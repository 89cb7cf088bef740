/*
 * Scene-persistent singleton holding the current mode, level and pack selection, the prefabs, and
 * the player preference objects for boosters, settings and achievement counters. Awake keeps the
 * first instance and destroys later duplicates. The kept instance registers CheckSaver and CheckMC
 * through addOnChange on the four booster counts and the four used flags, so the saver and
 * yourethemc counters are driven by those preferences.
 */
using UnityEngine;

public class Globals : MonoBehaviour {
	
	private static Globals _I;
	private static int ninstance=0;
	public bool AllUnlocked;
	
	public GameObject BubblePrefab;
	public GameObject SquarePrefab;
	
	public Enums.eGameMode mode;
	public Enums.eGoal challenge_mode;
	
	public int level;
	
	public int current_pack;
	public int maxPack;
	
	public PlayerPreferenceBool UseAfro;
	public PlayerPreferenceBool UseZapColor;
	public PlayerPreferenceBool UseMostColor;
	public PlayerPreferenceBool UseMoreTime;

	public TicketManager tickets;
	
	[Header("Preferences")]
	public PlayerPreferenceBool	first_arcade;
	
	public PlayerPreference		bestScore;
	public PlayerPreference		ask4rateCount;
	
	public PlayerPreferenceTransaction ticketsCount;
	public PlayerPreferenceDateTime 	LastTicket;
	public PlayerPreferenceTransaction 	ZapCount;
	public PlayerPreferenceTransaction 	AfroCount;
	public PlayerPreferenceTransaction 	MostColorCount;
	public PlayerPreferenceTransaction 	MoreTimeCount;
	
	public PlayerPreferenceBool	zapUsed;
	public PlayerPreferenceBool	afroUsed;
	public PlayerPreferenceBool	mostColorUsed;
	public PlayerPreferenceBool	moreTimeUsed;
	
	public PlayerPreferenceBool	ask4Rate_never;
	public PlayerPreference		lastUnlocked;
	
	public PlayerPreferenceArrayBool	finished_level;
	public PlayerPreferenceArrayBool	unlocked_pack;
	
	public PlayerPreferenceBool	firstSignIn;
	
	public PlayerPreferenceFloat	volume_sfx;
	public PlayerPreferenceFloat	volume_music;
	
	[Header("Achievements")]
	public PlayerPreference poppedBubble;
	public PlayerPreference moregames;
	public PlayerPreference newsletter;
	public PlayerPreference share;
	public PlayerPreference social;
	public PlayerPreference healer;
	public PlayerPreference warmup;
	public PlayerPreference dancingFinger;
	public PlayerPreference crowddrawer;
	public PlayerPreference saver;
	public PlayerPreference daddycool;
	public PlayerPreference boogie;
	public PlayerPreference partyrocker;
	public PlayerPreference ultimatemove;
	public PlayerPreference groovytour;
	public PlayerPreference putyourhandsup;
	public PlayerPreference yourethemc;
	public PlayerPreference iwillsurvive;
	public PlayerPreference stayinalive;
	public PlayerPreference nightfever;
	public PlayerPreference itwasclose;
	
	public static Globals I {
		get {
			if (_I == null) _I = GameObject.FindObjectOfType<Globals>();
			return _I;
		}
	}
	
	/// <summary>
	/// Flat level index with 20 slots per pack: pack 2, level 5 gives 5 + 2*20 = 45.
	/// </summary>
	public static int level_id {
		get {
			return I.level + I.current_pack * 20;
		}
	}
	
	void Awake()
	{
		// ninstance counts every Awake, so each copy, including duplicates about to be destroyed,
		// gets a distinct name.
		name = "Globals " + (ninstance++);
		// A later copy removes both its component and its GameObject and registers no callbacks.
		if (_I != null && _I != this)
		{
			Destroy(this);
			Destroy(gameObject);
		}
		else
		{
			_I = this;
			DontDestroyOnLoad(this);
			ZapCount.addOnChange(CheckSaver);
			AfroCount.addOnChange(CheckSaver);
			MostColorCount.addOnChange(CheckSaver);
			MoreTimeCount.addOnChange(CheckSaver);
			
			zapUsed.addOnChange(CheckMC);
			afroUsed.addOnChange(CheckMC);
			moreTimeUsed.addOnChange(CheckMC);
			mostColorUsed.addOnChange(CheckMC);
		}
	}
	
	public void SetLevel(int i)
	{
		level = i;
	}

	/// <summary>
	/// Adds one to saver on every call made while all four booster counts are at least 5, so it can
	/// increment repeatedly once the threshold holds.
	/// </summary>
	public void CheckSaver()
	{
		if (ZapCount.val >= 5 && AfroCount.val >= 5 && MostColorCount.val >= 5 && MoreTimeCount.val >= 5)
			saver.val++;
	}

	public void CheckMC()
	{
		if (zapUsed.val && afroUsed.val && moreTimeUsed.val && mostColorUsed.val)
			yourethemc.val++;
	}
}
