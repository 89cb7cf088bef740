/*
 * Offers rewarded videos through Unity Ads for three purposes: extra tickets, more time, and
 * removing bubbles. Each AskFor method opens the panel, sets its text and icon, records an
 * analytics label, and replaces the videoOK and videoNOK callbacks. Yes plays the "rewardedVideo"
 * placement, and continueAds passes the result to one of those callbacks. No calls videoNOK
 * directly. Ticket videos are limited by a stored counter, which Start resets to 3 once more than
 * 24 hours have passed since lastTicket.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class UnityAdsManager : MonoBehaviour {
    private static UnityAdsManager _I;

    public static UnityAdsManager I
    {
        get
        {
            if (_I == null)
            {
                _I = FindObjectOfType<UnityAdsManager>();
            }

            return _I;
        }
    }


	/// <summary>
	/// Start as empty lambdas so Yes or No before any AskFor call cannot throw. Each AskFor assigns
	/// rather than adds, so only the latest handlers remain.
	/// </summary>
	private event Action videoOK = () => {};
	private event Action videoNOK = () => {};

	public PlayerPreference videoAvailableTicket;
    public PlayerPreferenceDateTime lastTicket;

    public GameObject pan;
    public UI         ui;

	public RefAudioClip         buyed;
    
    public enum AskFor{
        TICKET,
        CHALLENGE,
        ARCADE
    }

    public Text title;
    public Image icn;
    public Text desc;

    public Sprite ticket;
    public Sprite time;
    public Sprite bubble;
    private string toTrack;
    
	public bool toTest;
     
	public void initUnityAds(bool test){
        // Platforms without ad support skip initialization.
        if (!Advertisement.isSupported)
        {
            return;
        }

        Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", test);
	}

	void Start () {
        initUnityAds (toTest);
        // Example: if the last ticket was stamped 30 hours ago, the counter goes back to 3.
        if ((DateTime.Now - lastTicket.val) > new TimeSpan(24, 0, 0)) {
            videoAvailableTicket.val = 3;
        }
    }

	public bool isUnityAdsReadyTicket(){
        // A ticket offer needs both a ready video and at least one remaining ticket video.
        return Advertisement.IsReady("rewardedVideo") && videoAvailableTicket.val > 0;
    }
	public bool isUnityAdsReady(){return Advertisement.IsReady("rewardedVideo");}
    
    public void AskForTickets(){
        CommonAnalytics.TrackUnityAds("Tickets");
        toTrack = "Tickets";
		pan.SetActive (true);
		videoOK = () => {
            AddTickets();
            pan.SetActive (false);
        };
		// Declining a ticket video only closes the panel. Declining more time calls sLost, and
		// declining in arcade calls sFinish.
		videoNOK = () => {
            pan.SetActive (false);
        };
        desc.gameObject.SetActive(true);
        title.text                      = TextManager.translate  ["res_video_ticket_t" ];
        desc .text                      = TextManager.translate  ["res_video_ticket"   ];
        icn.sprite                      = ticket;
        icn  .rectTransform.anchoredPosition = new Vector2(-72,22); 
    }

    public void AskForMoretime(){
        CommonAnalytics.TrackUnityAds("MoreTime");
        toTrack = "MoreTime";
        pan.SetActive (true);
        videoOK  = () => {
            pan.SetActive(false);
            GameScript.ContinueMoreTime();
        };

        videoNOK = () => {
            pan.SetActive(false);
            GameScript.sLost();
        };

        desc.gameObject.SetActive(false);
        title.text                      = TextManager.translate  ["res_video_moretime_t" ];
        icn.sprite                      = time;
        icn  .rectTransform.anchoredPosition = new Vector2(-72,22); 
    }
    
    public void AskForArcade(){
        CommonAnalytics.TrackUnityAds("Arcade");
        toTrack = "Arcade";
        pan.SetActive (true);
        videoOK  = () => {
            pan.SetActive(false);
            GameScript.DeleteSomeBubble();
        };

        videoNOK = () => {
            pan.SetActive(false);
            GameScript.sFinish();
        };

        desc.gameObject.SetActive(false);
        title.text                      = TextManager.translate  ["res_video_suppressbubble_t" ];
        icn.sprite                      = bubble;
        icn  .rectTransform.anchoredPosition = new Vector2(-90.2f,43.6f); 
    }

	public void Yes(){
        CommonAnalytics.TrackUnityAdsYes(toTrack);
        ShowOptions options = new ShowOptions();
		options.resultCallback = continueAds;
		Advertisement.Show("rewardedVideo", options);
	}
	public void No(){
        CommonAnalytics.TrackUnityAdsNo(toTrack);
        videoNOK();
    }

	public void DisplaySquare(){
        // The square ad is shown only while the pause or lost screen is active.
        if (UIManager.I.PauseUI.activeSelf || UIManager.I.LostUI.activeSelf)
            PluginScript.Instance.showPub (1);
	}

    public void AddTickets(){
        // lastTicket is stamped only when the first of the three videos is used, so the 24-hour
        // window starts then. Each reward decrements the counter and gives 10 tickets.
        if(videoAvailableTicket.val == 3){
            lastTicket.val = DateTime.Now;
        }
        videoAvailableTicket.val--;
        Globals.I.tickets.Give(10);
    }

	public void continueAds (ShowResult result){
        // Runs for every result before the result is handled.
        ui.animateFor(1);
        switch(result){
		// Only a finished video grants the reward; skipped and failed videos are treated like
		// declining.
		case ShowResult.Finished: 
            CommonAnalytics.TrackUnityAdsReward(toTrack);   
            videoOK();
            break;
		case ShowResult.Skipped: 
            CommonAnalytics.TrackUnityAdsSkipped(toTrack);
            videoNOK(); 
            break;
		case ShowResult.Failed: 
            CommonAnalytics.TrackUnityAdsFailed(toTrack);
            videoNOK(); 
            break;
		}
	}
}
