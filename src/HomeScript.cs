/*
 * Drives the home menu. Start refreshes the Google game services sign-in UI, subscribes UpdateGPGS
 * to the sign-in events, and signs in automatically while firstSignIn is set. The button methods
 * each log an analytics event and call into the platform plugin, and several increment a Globals
 * achievement counter (moregames, newsletter, share, social). When AndroidPlugin.Core.IsAmazon()
 * is true, Start stops early and UpdateGPGS does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomeScript : MonoBehaviour {
	public Sprite sp_Connected;
	public Sprite sp_Disconnected;
	public Sprite sp_IOS;
	
	public GameObject ConnexionBTN;
	public GameObject AchievementBTN;
	public GameObject LeaderboardBTN;
	public Image	icn_gamecenter;
	
	[Header("Ask4Rate")]
	public Button.ButtonClickedEvent Ask4RateYesEvent;
	public Button.ButtonClickedEvent Ask4RateNoEvent;
	
	void Start () {
		// Init Google
		UpdateGPGS();
		AndroidPlugin.Adskit.UseHeader = true;
		
		// Returning here skips the promo, the event subscriptions and the first-run sign-in;
		// OnDestroy's unsubscribes are then harmless because removing an absent handler from a C#
		// event does nothing.
		if (AndroidPlugin.Core.IsAmazon())
			return;
		
		// Init Plugin
		PluginScript.Instance.showPromo();

		// Init events
		CollectionEventManager.eventGameServices_onSignInSucceeded += UpdateGPGS;
		CollectionEventManager.eventGameServices_onSignInCanceled  += UpdateGPGS;
		CollectionEventManager.eventGameServices_onSignInFailed    += UpdateGPGS;

		// The flag is cleared right after the login call, so automatic sign-in is attempted only
		// once; later sign-ins come from Connect.
		if (Globals.I.firstSignIn.val == true)
		{
			PluginScript.Instance.GPGSLogin();
			Globals.I.firstSignIn.val = false;	
		}
		UpdateGPGS();
	}
	
	void OnDestroy () {
		CollectionEventManager.eventGameServices_onSignInSucceeded -= UpdateGPGS;
		CollectionEventManager.eventGameServices_onSignInCanceled  -= UpdateGPGS;
		CollectionEventManager.eventGameServices_onSignInFailed    -= UpdateGPGS;
	}
	
	
	/// <summary>
	/// Toggles: signs out when already signed in, otherwise starts sign-in, whose result refreshes
	/// the UI through the handlers registered in Start.
	/// </summary>
	public void Connect()
	{
		if (PluginScript.Instance.isSignedIn())
		{
			PluginScript.Instance.GPGSLogout();
			CommonAnalytics.TrackGameServicesDisconnect("Home");
		}
		else
		{
			PluginScript.Instance.GPGSLogin();
			CommonAnalytics.TrackGameServicesConnect("Home");
		}
	}
	
	public void UpdateGPGS ()
	{
		if (AndroidPlugin.Core.IsAmazon())
			return;
		
		icn_gamecenter.sprite = PluginScript.Instance.isSignedIn() ? sp_Connected : sp_Disconnected;
		
		// The label and the achievement and leaderboard buttons are only updated while the Play
		// Services panel is active; if it is hidden they keep their previous state until the next
		// call.
		if (UIManager.I.PlayServicesUI.activeSelf)
		{
			ConnexionBTN.GetComponentInChildren<Text>().text = TextManager.translate[PluginScript.Instance.isSignedIn() ? "res_google_disconnect" : "res_google_connect"];
			
			AchievementBTN.SetActive(PluginScript.Instance.isSignedIn());
			LeaderboardBTN.SetActive(PluginScript.Instance.isSignedIn());
		}
	}
	
	//buttons
	public void MoreGames()
	{
		CommonAnalytics.TrackMoreGames();

		PluginScript.Instance.showMoreGames();
		Globals.I.moregames.val++;
	}
	
	public void OtherGames()
	{
		CommonAnalytics.TrackQuitOtherGames();

		PluginScript.Instance.showOtherGames();
		Globals.I.moregames.val++;
	}
	
	public void NewsLetter()
	{
		string pName = PluginScript.Instance.getPName();
		// The source parameter is the package name's last dot-separated segment, e.g. "a.b.game"
		// gives "game"; with no dot LastIndexOf returns -1 and the whole name is used.
		string uri = "http://m.studio.example/redir.aspx?quid=nl&os=Android&source=" + pName.Substring(pName.LastIndexOf(".") + 1);
		Application.OpenURL(uri);

		CommonAnalytics.Track(CommonAnalytics.T.HomeNewsletter);
		
		Globals.I.newsletter.val++;
	}
	
	public void Share(bool home)
	{
		string googlshare = PluginScript.Instance.googlshare;
		string res_share = TextManager.translate[("res_share")];
		string res_subject = TextManager.translate[("share_subject")];
		string res_title = TextManager.translate[("share_title")];
		
		// %1s is replaced with the app name in all three strings, and %2s in the share text with
		// the plugin's share link, which is also passed to share separately.
		res_share = res_share.Replace("%1s", TextManager.translate[("app_name")]);
		res_share = res_share.Replace("%2s", googlshare);
		res_subject = res_subject.Replace("%1s", TextManager.translate[("app_name")]);
		res_title = res_title.Replace("%1s", TextManager.translate[("app_name")]);
		
		if(home)
			CommonAnalytics.Track(CommonAnalytics.T.HomeShare);
		else
			CommonAnalytics.Track(CommonAnalytics.T.EndScreenShare);

		PluginScript.Instance.share(res_share, res_subject, res_title, googlshare);
		Globals.I.share.val++;
	}
	
	public void AppOfTheDay()
	{
		CommonAnalytics.TrackAppOfDay();
	}
	
	public void Facebook()
	{
		CommonAnalytics.Track(CommonAnalytics.T.HomeFacebook);

		PluginScript.Instance.showMagmaFacebook();
		Globals.I.social.val++;
	}
	
	public void PrivacyPolicies()
	{
		CommonAnalytics.TrackSettingsPrivacyPolicies();

		Application.OpenURL("http://www.studio.example/privacypolicy/");
	}
		
	public void ShowLeaderboard()
	{
		CommonAnalytics.TrackGameServicesLeaderboards("Home");
		
		PluginScript.Instance.showLeaderboards();
	}
	
	public void ShowAchievement()
	{
		CommonAnalytics.TrackGameServicesAchievement("Home");

		PluginScript.Instance.showAchievements();
	}
	
	public void Quit()
	{
		CommonAnalytics.TrackQuitYes();

		Application.Quit();
	}
	
	public void Rate()
	{
		CommonAnalytics.TrackEndScreenRate();

		PluginScript.Instance.rate();
	}

	public void Ask4RateYes()
	{
		CommonAnalytics.Ask4RateYes();
		PluginScript.Instance.rate();	
		Ask4RateYesEvent.Invoke();
	}

	public void Ask4RateNo()
	{
		CommonAnalytics.Ask4RateNo();
		Ask4RateNoEvent.Invoke();
	}

	/// <summary>
	/// Stores the never-ask flag, then fires the same Ask4RateNoEvent as Ask4RateNo, without
	/// logging that method's analytics event.
	/// </summary>
	public void NeverAgain()
	{
		CommonAnalytics.Ask4RateNeverAgain();
		Globals.I.ask4Rate_never.val = true;
		Ask4RateNoEvent.Invoke();
	}
}
