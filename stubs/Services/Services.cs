// Stand-ins for the outside services (not the real ones): sign-in and achievements, store and share
// pages, banners, analytics and local notifications. Each keeps only the state its callers read and
// prints one line for each call it takes.
using System;
using System.Collections.Generic;
using System.Linq;

public class PluginScript
{
	public static PluginScript Instance { get; private set; } = new PluginScript();
	/// <summary>A fresh service for a new session of the host (signed out, nothing submitted).</summary>
	public static void Reset() { Instance = new PluginScript(); CollectionEventManager.Reset(); }

	public class Achievement
	{
		public int maximum = 1;
		public int steps;
	}

	/// <summary>The achievements the service defines, by id.</summary>
	public readonly Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();
	public string packageName = "com.example.bubbleparty";
	public string googlshare = "https://play.example/store/apps/details?id=com.example.bubbleparty";
	bool signedIn;

	static void Say(string s) { Console.WriteLine("[services] " + s); }

	public Achievement GetAchievment(string id)
	{
		Achievement a;
		if (!achievements.TryGetValue(id, out a)) achievements[id] = a = new Achievement();
		return a;
	}
	public void submitAchievement(string id) { Say("achievement unlocked " + id); }
	public void submitAchievementIncrement(string id, int steps)
	{
		var a = GetAchievment(id);
		a.steps = Math.Min(a.maximum, a.steps + steps);
		Say("achievement " + id + " +" + steps + " (" + a.steps + "/" + a.maximum + ")");
	}
	public bool isSignedIn() { return signedIn; }
	public void GPGSLogin()
	{
		signedIn = true;
		Say("signed in");
		CollectionEventManager.SignInSucceeded();
	}
	public void GPGSLogout() { signedIn = false; Say("signed out"); }
	public void showMoreGames() { Say("more games page"); }
	public void showOtherGames() { Say("other games page"); }
	public string getPName() { return packageName; }
	public void share(string text, string subject, string title, string link) { Say("share \"" + text + "\" subject \"" + subject + "\" title \"" + title + "\" link " + link); }
	public void showMagmaFacebook() { Say("facebook page"); }
	public void showLeaderboards() { Say("leaderboards"); }
	public void showAchievements() { Say("achievements"); }
	public void rate() { Say("store rating page"); }
	public void showPub(int i) { Say("show banner " + i); }
	public void hidePub(int i) { Say("hide banner " + i); }
	public void showPromo() { Say("promo"); }
}

public static class CollectionEventManager
{
	public static event Action onAchievmentsSync;
	public static event Action eventGameServices_onSignInSucceeded;
	public static event Action eventGameServices_onSignInCanceled;
	public static event Action eventGameServices_onSignInFailed;
	/// <summary>The steps the service holds for each achievement, as of the last load.</summary>
	public static Dictionary<string, int> achievments_step = new Dictionary<string, int>();

	internal static void SignInSucceeded() { if (eventGameServices_onSignInSucceeded != null) eventGameServices_onSignInSucceeded(); }
	internal static void Synced() { if (onAchievmentsSync != null) onAchievmentsSync(); }
	internal static void Reset()
	{
		onAchievmentsSync = null;
		eventGameServices_onSignInSucceeded = eventGameServices_onSignInCanceled = eventGameServices_onSignInFailed = null;
		achievments_step = new Dictionary<string, int>();
	}
}

public static class AndroidPlugin
{
	public static class Core
	{
		public static bool IsAmazon() { return false; }
	}

	public static class Adskit
	{
		public static bool UseHeader;
	}

	public static class GameServices
	{
		public static bool isSignedIn() { return PluginScript.Instance.isSignedIn(); }

		public static class Achievements
		{
			public static void load()
			{
				foreach (var a in PluginScript.Instance.achievements)
					CollectionEventManager.achievments_step[a.Key] = a.Value.steps;
				Console.WriteLine("[services] achievements loaded (" + PluginScript.Instance.achievements.Count + ")");
				CollectionEventManager.Synced();
			}
		}
	}
}

public static class CommonAnalytics
{
	public enum T { HomeSettings, HomeNewsletter, HomeShare, EndScreenShare, HomeFacebook }

	public abstract class LevelIdentifier { }

	public class ModePackLevel : LevelIdentifier
	{
		public string mode;
		public int pack, level;
		public ModePackLevel(string mode, int pack, int level) { this.mode = mode; this.pack = pack; this.level = level; }
		public override string ToString() { return mode + " " + pack + "-" + level; }
	}

	public class Mode : LevelIdentifier
	{
		public string name;
		public Mode(string name) { this.name = name; }
		public override string ToString() { return name; }
	}

	static void Say(string e, params object[] args)
	{
		Console.WriteLine("[analytics] " + e + (args.Length > 0 ? " " + string.Join(", ", args.Select(a => a == null ? "-" : a.ToString())) : ""));
	}

	public static void Track(T t) { Say(t.ToString()); }
	public static void Ask4RateYes() { Say("Ask4RateYes"); }
	public static void Ask4RateNo() { Say("Ask4RateNo"); }
	public static void Ask4RateNeverAgain() { Say("Ask4RateNeverAgain"); }
	public static void TrackAppOfDay() { Say("AppOfDay"); }
	public static void TrackEndScreen() { Say("EndScreen"); }
	public static void TrackEndScreenHome() { Say("EndScreenHome"); }
	public static void TrackEndScreenRate() { Say("EndScreenRate"); }
	public static void TrackGameOver(LevelIdentifier l) { Say("GameOver", l); }
	public static void TrackGameOverHome(LevelIdentifier l) { Say("GameOverHome", l); }
	public static void TrackGameOverRetry(LevelIdentifier l) { Say("GameOverRetry", l); }
	public static void TrackGameServices(string from) { Say("GameServices", from); }
	public static void TrackGameServicesAchievement(string from) { Say("GameServicesAchievement", from); }
	public static void TrackGameServicesConnect(string from) { Say("GameServicesConnect", from); }
	public static void TrackGameServicesDisconnect(string from) { Say("GameServicesDisconnect", from); }
	public static void TrackGameServicesLeaderboards(string from) { Say("GameServicesLeaderboards", from); }
	public static void TrackGoodJob(LevelIdentifier l) { Say("GoodJob", l); }
	public static void TrackGoodJobHome(LevelIdentifier l) { Say("GoodJobHome", l); }
	public static void TrackGoodJobNext(LevelIdentifier l) { Say("GoodJobNext", l); }
	public static void TrackGoodJobRetry(LevelIdentifier l) { Say("GoodJobRetry", l); }
	public static void TrackHome() { Say("Home"); }
	public static void TrackLauncher(string from, LevelIdentifier l) { Say("Launcher", from, l); }
	public static void TrackLauncherBonusOn(string from, LevelIdentifier l, string bonus) { Say("LauncherBonusOn", from, l, bonus); }
	public static void TrackLauncherBonusOff(string from, LevelIdentifier l, string bonus) { Say("LauncherBonusOff", from, l, bonus); }
	public static void TrackLevelSelector() { Say("LevelSelector"); }
	public static void TrackMoreGames() { Say("MoreGames"); }
	public static void TrackNewGame(LevelIdentifier l) { Say("NewGame", l); }
	public static void TrackPause(LevelIdentifier l) { Say("Pause", l); }
	public static void TrackPauseHome(LevelIdentifier l) { Say("PauseHome", l); }
	public static void TrackPauseResume(LevelIdentifier l) { Say("PauseResume", l); }
	public static void TrackPauseRetry(LevelIdentifier l) { Say("PauseRetry", l); }
	public static void TrackPlay() { Say("Play"); }
	public static void TrackQuitNo() { Say("QuitNo"); }
	public static void TrackQuitOtherGames() { Say("QuitOtherGames"); }
	public static void TrackQuitYes() { Say("QuitYes"); }
	public static void TrackSettingsPrivacyPolicies() { Say("SettingsPrivacyPolicies"); }
	public static void TrackUnityAds(string offer) { Say("Ads", offer); }
	public static void TrackUnityAdsYes(string offer) { Say("AdsYes", offer); }
	public static void TrackUnityAdsNo(string offer) { Say("AdsNo", offer); }
	public static void TrackUnityAdsReward(string offer) { Say("AdsReward", offer); }
	public static void TrackUnityAdsSkipped(string offer) { Say("AdsSkipped", offer); }
	public static void TrackUnityAdsFailed(string offer) { Say("AdsFailed", offer); }
}

public class NotifParams
{
	public DateTime date;
	public string text, icon;
	public NotifParams(DateTime date, string text, string icon) { this.date = date; this.text = text; this.icon = icon; }
}

public class LocalNotif
{
	public static LocalNotif I { get; } = new LocalNotif();
	/// <summary>The notifications scheduled so far.</summary>
	public readonly List<NotifParams> scheduled = new List<NotifParams>();
	public void addNotif(NotifParams p)
	{
		scheduled.Add(p);
		Console.WriteLine("[notifications] at " + p.date.ToString("yyyy-MM-dd HH:mm:ss") + ": " + p.text + " (" + p.icon + ")");
	}
}
