/*
 * Central screen controller: it switches which UI panels are active, updates the HUD labels and
 * sliders, and runs the win, lose, home and launcher flows, which also set the spotlights and
 * curtain patterns and report to analytics. Most static methods reach the scene instance through
 * I, which finds and caches the first UIManager. Progress comes from Globals.I, where lastUnlocked
 * splits into a pack (divided by 20) and a level (remainder of 20). Restart records the screen it
 * was opened from in fromWin, fromPause and fromLost, and BackLauncher reads these flags to return
 * there. PachinkoStruct ties one bonus icon and count label on the win screen to a Pachinko
 * source.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

[Serializable]
public class PachinkoStruct
{
    public Image icn;
    public Text txt;
    public Pachinko pck;

    public void Set()
    {
        // The icon's parent row is shown only for a pachinko with a bonus whose Touched value has
        // reached 1. Active reads back this same row state.
        icn.transform.parent.gameObject.SetActive(pck.bonus != Enums.eBonus.None && pck.Touched.value >= ( (pck.bonus == Enums.eBonus.Ticket) ?  1f : 1f )   );
        icn.sprite = pck.Icon.sprite;
        // Ticket icons get a fixed dark tint, and other bonuses keep white.
        icn.color = (pck.bonus == Enums.eBonus.Ticket ? new Color(5f/255f, 3f/255f, 53f/255f) : Color.white);
        // The label shows "x1" once Touched reaches 1, and "x0" otherwise.
        txt.text = "x" + (pck.Touched.value >= 1 ? "1" : "0");

        // AddBonus runs after the display is set, whichever branch was shown.
        pck.AddBonus();
    }
    public bool Active()
    {
        // Reports the row visibility chosen by Set, so it is meaningful only after Set has run.
        return icn.transform.parent.gameObject.activeSelf;
    }

}
public class UIManager : MonoBehaviour {
    private static UIManager _I;
    /// <summary>
    /// Looked up lazily and cached. The Unity null check runs the search again if the cached
    /// instance was destroyed.
    /// </summary>
    public static UIManager I
    {
        get
        {
            if (!_I)
                _I = FindObjectOfType<UIManager>();

            return _I;
        }
    }
    
    public GameObject leftArrow, rightArrow;
    public LevelButton[] levelButtons;
    public LevelButton LastButton = null;
    public Text packTXT;
	
    /// <summary>
    /// The screen most recently chosen through GoTo, GoHome or GoMode. HideBottom and HideTicket
    /// compare against it.
    /// </summary>
    private GameObject currentUI;
    [Header("UI")]
    public GameObject HomeUI;
    public GameObject ModeUI;
    public GameObject LevelUI;
    public GameObject LauncherUI;
    public GameObject LauncherWinUI;
    public GameObject PlayServicesUI;
    public GameObject PauseUI;
    public GameObject WinUI;
    public GameObject LostUI;
    public GameObject ChallengeLostUI;
    public GameObject ArcadeLostUI;
    public GameObject BonusUI;
    public GameObject GameUI;
    public GameObject TutoUI;
    public Canvas TutoCanvas;
    public GameObject DiscoTimeUI;
    public GameObject PachinkoUI;
    public GameObject BottomUI;
    public GameObject TicketUI;
    public GameObject InfoUI;
    public GameObject Ask4RateUI;
    public GameObject EndScreenUI;
    public GameObject LBPan;

    public GameObject WinGO;
    public Lerp smoothin;

    public Image adsSprite;
    
    [Header("Feedback")]
    public LerpCurtain LeftCurtain;
    public LerpCurtain RightCurtain;
    public Material curtains, curtainsMask;

    [Space(20)]
    public GameObject goalCombo;
    public GameObject goalChain;
    public GameObject goalTrophy;
    public GameObject goalScore;
    public GameObject challenge;

    [Space(20)]
    public Slider timeSlider;
    public Slider advancementSlider;
    public Text comboLabel;
    public Text comboGoalLabel;
    public Text chainBubble;
    public Text chainCount;
    public Text chainGoal;
    public Text trophyCount;
    public Text trophyGoal;
    public Text scoreLabel;

    [Space(20)]
    public PachinkoStruct pachinko1, pachinko2, pachinko3;
    public GameObject no_pachinko;
    [Space(20)]
    public Text levelLabel;
    public Text noLabel;
    public Text endScoreLabel;
    public Text bestScoreLabel;

    [Space(20)]
    public GameObject[] TutoDisable;
    public Text tutoLabel;
    public Text goalLabel;
    [Space(20)]
    public SpotlightScript[] spots;
    [Space(20)]
    public GameObject PachinkoLabelVictory;
    public GameObject PachinkoRainbowLabel;
    public Slider PachinkoSlider;

    public string launcherTrack;

    /// <summary>
    /// Set by Restart, and fromWin also by NextLevel. BackLauncher reads them to decide which
    /// screen to return to.
    /// </summary>
    private bool fromWin;
    private bool fromPause;
    private bool fromLost;

    public Sprite SoundOn, SoundOFF;
    public Image soundToggle;
    public Toggle tg_sound;

	// Use this for initialization
	void Start () {
        currentUI = HomeUI;
        PatternManager.Play("Home", curtains, curtainsMask);
  
        // Start derives the pack and level from lastUnlocked. With lastUnlocked 45, the level is 5
        // and the pack is 2, and the label shows pack 3. The pack is capped at the last one.
        Globals.I.level = Globals.I.lastUnlocked.val % 20;
        Globals.I.current_pack = Mathf.Min(Globals.I.lastUnlocked.val / 20, Globals.I.maxPack - 1);
        packTXT.text = TextManager.translate["res_pack"].Replace("%1s", (Globals.I.current_pack + 1).ToString());
        // Builds the level panel's entry animation once, at startup.
        SetLevelPan();
        rightArrow.SetActive(Globals.I.current_pack + 1 < Globals.I.maxPack);
        leftArrow.SetActive(Globals.I.current_pack > 0);
    }

    public void GoTo(GameObject ui)
    {
        // GoTo only hides the old screen and records the new one. The new screen appears when
        // Activate is called.
        if (currentUI != null)
        currentUI.SetActive(false);

        // Before any level is unlocked, choosing the mode screen starts the challenge directly.
        if (ui == ModeUI && Globals.I.lastUnlocked.val == 0)
            FindObjectOfType<GameScript>().StartChallenge();

        currentUI = ui;
    }

    public void Activate()
    {
        // Activate does nothing while the game, pause or lost screen is up, so a pending screen
        // cannot cover them.
        if (GameUI.activeSelf || PauseUI.activeSelf || LostUI.activeSelf)
            return;

        currentUI.SetActive(true);
    }

    public void Show(GameObject ui)
    {
        ui.SetActive(true);
    }

    public void Hide(GameObject ui)
    {
        ui.SetActive(false); 
    }

    public void NextPack()
    {
        // The pack does not advance past the last one, and the arrows update so only valid
        // directions are offered.
        if (Globals.I.current_pack + 1 == Globals.I.maxPack)
            return;

        Globals.I.current_pack++;
        leftArrow.SetActive(Globals.I.current_pack > 0);
        rightArrow.SetActive(Globals.I.current_pack < Globals.I.maxPack - 1);

        SetLevels();

        packTXT.text = TextManager.translate["res_pack"].Replace("%1s", (Globals.I.current_pack + 1).ToString());

        // Turning the panel off and on again re-runs its enable handling after the buttons have
        // been restyled.
        LBPan.SetActive(false);
        LBPan.SetActive(true);
    }
    public void PreviousPack()
    {
        // The pack does not go below the first one.
        if (Globals.I.current_pack == 0)
            return;

        Globals.I.current_pack--;
        leftArrow.SetActive(Globals.I.current_pack > 0);
        rightArrow.SetActive(Globals.I.current_pack < Globals.I.maxPack - 1);

        SetLevels();
        packTXT.text = TextManager.translate["res_pack"].Replace("%1s", (Globals.I.current_pack + 1).ToString());


        LBPan.SetActive(false);
        LBPan.SetActive(true);
    }

    public void SetLevels()
    {
        packTXT.text = TextManager.translate["res_pack"].Replace("%1s", (Globals.I.current_pack + 1).ToString());

        int uPack = Globals.I.lastUnlocked.val / 20;
        
        // For packs other than the one holding the last unlocked level, every button is locked if
        // the pack lies beyond that pack, and unlocked if it lies before it.
        if (uPack != Globals.I.current_pack )
        {
            int j = 0;
            foreach (LevelButton l in levelButtons)
            {
                int lvl = j + Globals.I.current_pack * 20;


                l.state = uPack < Globals.I.current_pack ? Enums.ButtonState.LOCKED : Enums.ButtonState.UNLOCKED;
                j++;
            }
        }
        else
        {
            // In the pack holding the progress, earlier buttons are unlocked, the last unlocked
            // level is selected and remembered in LastButton, and later ones are locked. With
            // lastUnlocked 45, buttons 0 to 4 are unlocked, 5 is selected, and 6 to 19 are locked.
            // This branch indexes 20 buttons.
            int lastLevel = Globals.I.lastUnlocked.val % 20;

            for (int i = 0; i < 20; i++)
            {
                int lvl = i + Globals.I.current_pack * 20;
                var button = levelButtons[i];

                if (i == lastLevel)
                {
                    button.state = Enums.ButtonState.SELECTED;
                    LastButton = button;
                }
                else
                {
                    button.state = (i < lastLevel ? Enums.ButtonState.UNLOCKED : Enums.ButtonState.LOCKED);
                }
            }
        }
    }

    public void OpenCurtains()
    {
        LeftCurtain.MoveTo(-280f);
        RightCurtain.MoveTo(280f); 
    }

    public void CloseCurtains()
    {
        LeftCurtain.MoveTo(-4.5f);
        RightCurtain.MoveTo(-6.95f);
    }

    public void OpenTotalCurtains()
    {
        LeftCurtain.MoveTo(-480f);
        RightCurtain.MoveTo(480f);
    }

    /// <summary>
    /// Switches off every spotlight and shows the score goal in Arcade mode, or the challenge panel
    /// in Classic mode.
    /// </summary>
    public static void SetModeUI()
    {
        foreach (var sp in I.spots)
        {
            sp.Disable();
        }

        PatternManager.Play("Home", I.curtains, I.curtainsMask);

        I.goalScore.SetActive(Globals.I.mode == Enums.eGameMode.Arcade);
        I.challenge.SetActive(Globals.I.mode == Enums.eGameMode.Classic);
    }

    /// <summary>
    /// A goal panel shows only in Classic mode, and only the one that matches the goal.
    /// </summary>
    public static void SetGoal(Enums.eGoal goal)
    {
        I.goalCombo.SetActive(Globals.I.mode == Enums.eGameMode.Classic && goal == Enums.eGoal.Combo);
        I.goalChain.SetActive(Globals.I.mode == Enums.eGameMode.Classic && goal == Enums.eGoal.ChainReaction);
        I.goalTrophy.SetActive(Globals.I.mode == Enums.eGameMode.Classic && goal == Enums.eGoal.Trophy);
    }

    public void DisableSpot()
    {
        foreach (var s in I.spots)
        {
            s.HideHomeLight();
        }
    }

    public void EnableSpot()
    {
        foreach (var s in I.spots)
        {
            s.ShowHomeLight();
        }
    }

    public static void SetTimer(float timer, float max)
    {
        // Stores the time left as a fraction: 15 of 60 gives 0.25.
        I.timeSlider.value = timer / max;
    }

    public static void SetCombo(int cur, int max)
    {
        I.comboLabel.text = cur.ToString();
        I.comboGoalLabel.text = "/" + max.ToString();
    }

    public static void SetCountChain(int r, int c, int g)
    {
        I.chainBubble.text = "x" + r.ToString();
        I.chainCount.text = c.ToString();
        I.chainGoal.text = "/" + g.ToString();
    }

    public static void SetTrophies(int t, int g)
    {

        I.trophyCount.text = t.ToString();
        I.trophyGoal.text = "/" + g;
    }

    public static void SetScore(int score)
    {
        I.scoreLabel.text = score.ToString();
    }

    public static void SetAdvancementGoal(float goal)
    {
        I.advancementSlider.value = goal;
    }

    /// <summary>
    /// Resets the screens for a new round: it hides every menu, result and launcher panel and shows
    /// only the game HUD.
    /// </summary>
    public static void NewGame()
    {
        I.HomeUI.SetActive(false);
        I.WinUI.SetActive(false);
        I.LostUI.SetActive(false);
        I.ChallengeLostUI.SetActive(false);
        I.ArcadeLostUI.SetActive(false);
        I.BonusUI.SetActive(false);
        I.GameUI.SetActive(true);
        I.DiscoTimeUI.SetActive(false);
        I.LauncherUI.SetActive(false);
        I.ModeUI.SetActive(false);
        I.PauseUI.SetActive(false);
        I.LauncherWinUI.SetActive(false);
    }

    public static void ShowTuto(Enums.eGoal goal, int qt, string tuto = "")
    {
        I.TutoUI.SetActive(true);

        // The objects in TutoDisable are shown only when a tutorial text key is given, and that
        // key's translation fills the label.
        foreach (var go in I.TutoDisable)
        {
            go.SetActive( (tuto != string.Empty) );
        }

        if( tuto != string.Empty )
            I.tutoLabel.text = TextManager.translate[tuto];

        switch (goal)
        {
            case Enums.eGoal.Combo:
                I.goalLabel.text = TextManager.translate["res_goal1"].Replace("%1s", qt.ToString());
                break;

            case Enums.eGoal.ChainReaction:
                // The chain goal inserts qt as the first value and a fixed 4 as the second.
                I.goalLabel.text = TextManager.translate["res_goal2"].Replace("%1s", qt.ToString()).Replace("%2s","4");
                break;

            case Enums.eGoal.Trophy:
                // The trophy goal text takes no quantity.
                I.goalLabel.text = TextManager.translate["res_goal3"];
                break;
            default:
                break;
        }
    }

    public void DisableGoal()
    {
        I.TutoUI.SetActive(false);
    }

    /// <summary>
    /// Pause shows the pause screen and hides the HUD, and unpausing does the reverse.
    /// </summary>
    public static void Pause(bool p)
    {
        I.PauseUI.SetActive(p);
        I.GameUI.SetActive(!p);
    }

    public void SetTutoDepth(int i)
    {
        // From level 10 on, the tutorial canvas is reordered only while the tutorial is showing.
        // Below level 10 it is always reordered.
        if (Globals.I.level >= 10 && !I.TutoUI.activeSelf)
            return;

        I.TutoCanvas.sortingOrder = i;
    }

    /// <summary>
    /// Ends an arcade round with lost lights and the red curtain pattern, then shows the arcade
    /// version of the lost screen.
    /// </summary>
    public static void Finished()
    {
        foreach (var sp in I.spots)
        {
            sp.LostLight();
        }

        PatternManager.Play("Red", I.curtains, I.curtainsMask);

        I.GameUI.SetActive(false);
        I.LostUI.SetActive(true);
        I.ArcadeLostUI.SetActive(true);
    }
	
    public void SetScore()
    {
        I.endScoreLabel.text = TextManager.translate["res_score"] + " " + GameScript.Mode.score;

        int score = GameScript.Mode.score;

        // The heading is chosen before the best score is updated, so a new record shows the record
        // text. The appended number then equals the new score.
        I.bestScoreLabel.text = score > Globals.I.bestScore.val ? TextManager.translate["res_new_record"] : TextManager.translate["res_bestscore"];
        if (score > Globals.I.bestScore.val)
            Globals.I.bestScore.val = score;

        I.bestScoreLabel.text += " " + Globals.I.bestScore.val.ToString();
    }

    public static void Win()
    {
        foreach (var sp in I.spots)
        {
            sp.WinLight();
        }
        I.PachinkoUI.SetActive(false);

        PatternManager.Play("Rainbow", I.curtains, I.curtainsMask);
        PatternManager.StopPachinko();

        // WinGO stays active only while the three pachinko rows are set up, and is turned off
        // again before the result screens appear.
        I.WinGO.SetActive(true);

        I.pachinko1.Set();

        I.pachinko2.Set();

        I.pachinko3.Set();

        // The "no pachinko" notice shows only when none of the three rows was made active by Set.
        I.no_pachinko.SetActive(!I.pachinko1.Active() && !I.pachinko2.Active() && !I.pachinko3.Active());

        I.WinGO.SetActive(false);

        // The count is compared before it is incremented, so starting from 0, the fifth win shows
        // the rating prompt and resets the count. That win skips WinUI. When ask4Rate_never is
        // set, the count is not touched.
        if (!Globals.I.ask4Rate_never.val && Globals.I.ask4rateCount.val++ >= 4)
        {
            Globals.I.ask4rateCount.val = 0;
            I.Ask4RateUI.SetActive(true);
        }
        else
        {
            I.WinUI.SetActive(true);
        }
    }

    public static void Lost()
    {
        foreach (var sp in I.spots)
        {
            sp.LostLight();
        }

        PatternManager.Play("Red", I.curtains, I.curtainsMask);

        I.LostUI.SetActive(true);
        I.ChallengeLostUI.SetActive(true);
        I.GameUI.SetActive(false);
    }

	
	
	public void GoHome()
	{
		GameScript.retryFromLost = 0 ;
		CameraScroller.MoveCamera( 0f, true);
		foreach (var sp in I.spots)
		{
			sp.Disable();
		}
		
		// Leaving a game hides its line, stops the game and restores the home curtain pattern.
		GameScript.Mode.Line. SetActive(false);
		GameScript.Stop();
		
		PatternManager.Play("Home", I.curtains, curtainsMask);

        // The analytics checks must run before the screens are hidden below, because they read
        // which screen is active.
        if (WinUI.activeSelf)
            CommonAnalytics.TrackGoodJobHome(GameScript.Tracking);

        if (LostUI.activeSelf)
            CommonAnalytics.TrackGameOverHome(GameScript.Tracking);

        if (PauseUI.activeSelf)
            CommonAnalytics.TrackPauseHome(GameScript.Tracking);

        if (EndScreenUI.activeSelf)
            CommonAnalytics.TrackEndScreenHome();


        EndScreenUI.SetActive(false);
        WinUI.SetActive(false);
		LostUI.SetActive(false);
		ArcadeLostUI.SetActive(false);
		PauseUI.SetActive(false);
        TutoUI.SetActive(false);
        HomeUI.SetActive(true);
		
		currentUI = HomeUI;
	}

	public void NextLevel()
	{
        CommonAnalytics.TrackGoodJobNext(GameScript.Tracking);

        // Level 19 is the last of a pack, so the level wraps to 0 and the pack advances. Pack 1
        // level 19 becomes pack 2 level 0.
        if (Globals.I.level == 19)
        {
            Globals.I.level = 0;

            // On the final pack, the end screen replaces the launcher and the method returns
            // early.
            if (Globals.I.current_pack == Globals.I.maxPack - 1)
            {
               
                WinUI.SetActive(false);
                EndScreenUI.SetActive(true);
                CommonAnalytics.TrackEndScreen();
                return;
            }
            Globals.I.current_pack++;
            
        } else
            Globals.I.level++;

        fromWin = true;
        WinUI.SetActive(false);
        LauncherWinUI.SetActive(true);
        launcherTrack = "GoodJob";
        // Analytics receives 1-based pack and level numbers.
        CommonAnalytics.TrackLauncher("GoodJob", new CommonAnalytics.ModePackLevel("Challenge", Globals.I.current_pack + 1, Globals.I.level + 1));
    }

    public void Restart()
    {
        // Records which screen the retry came from, for the analytics below and for BackLauncher.
        fromWin = WinUI.activeSelf;
        fromPause = PauseUI.activeSelf;
        fromLost = LostUI.activeSelf;

        if (fromWin)
        {
            CommonAnalytics.TrackGoodJobRetry(GameScript.Tracking);
        } else if (fromPause)
        {
            CommonAnalytics.TrackPauseRetry(GameScript.Tracking);
        } else
        {
            CommonAnalytics.TrackGameOverRetry(GameScript.Tracking);
        }


        // Arcade restarts at once. A Classic retry needs at least 2 tickets.
        if (Globals.I.mode == Enums.eGameMode.Arcade)
        {
            GameScript.I.StartArcade();
        } else
        {
            if(Globals.I.tickets.GetCount() < 2)
            {
                // Without enough tickets, an ad for tickets is offered if one is ready. Otherwise
                // the info screen is shown.
                if(UnityAdsManager.I.isUnityAdsReadyTicket())
                {
                    UnityAdsManager.I.AskForTickets();
                }
                else
                {
                    InfoUI.SetActive(true);
                }
               
            } else
            {
                // Counts consecutive retries after losing. GoHome and GoMode reset this count.
                if (fromLost)
                    GameScript.retryFromLost++;

                WinUI.SetActive(false);
                PauseUI.SetActive(false);
                LostUI.SetActive(false);

                launcherTrack = fromWin ? "GoodJob" : (fromPause ? "Pause" : "GameOver");
                CommonAnalytics.TrackLauncher(launcherTrack, GameScript.Tracking);
                LauncherWinUI.SetActive(true);
            }
        }            
    }


    public static void ItsDiscoTime()
    {
        I.DiscoTimeUI.SetActive(true);
    }

    public static void DiscoTimeOver()
    {
        I.DiscoTimeUI.SetActive(false);
    }

    public static void ItsPachinkoTime()
    {
        I.PachinkoUI.SetActive(true);
        PatternManager.Play("Pachinko", I.curtains, I.curtainsMask);
    }

    public void PachinkoDisableVictory()
    {
        PachinkoLabelVictory.SetActive(false);
    }

    public void PachinkoDisableBonusTime()
    {
        PachinkoRainbowLabel.SetActive(false);
    }

    public static void SetPachinkoSlider(float v)
    {
        I.PachinkoSlider.value = v;
    }

    public void OnChangeToogle(bool v)
    {

        // The handler ignores its argument and reads the toggle itself. Music and effects are set
        // together to full volume or to silence.
        v = tg_sound.isOn;

            Globals.I.volume_music.val = v ? 1f : 0f;
            Globals.I.volume_sfx.val = v ? 1f : 0f;
       

        soundToggle.sprite = v ? SoundOn : SoundOFF;
    }
    
  

    public void ShowPub(int i)
    {
        PluginScript.Instance.showPub(i);

        // Only ad index 0 also shows adsSprite, but HidePub hides it for any index.
        if(i == 0)
        {
            adsSprite.enabled = true;
        }
    }
    public void HidePub(int i)
    {
        PluginScript.Instance.hidePub(i);

        adsSprite.enabled = false;
    }

    public void ShouldShowBottom()
    {
        if (!BottomUI.activeSelf)
        {
            BottomUI.SetActive(true);
        }
    }

    public void HideBottom()
    {
        if (BottomUI.activeSelf)
        {
            // The bottom bar is hidden only while the home or game screen is current.
            if (currentUI == HomeUI || currentUI == GameUI)
            {
                BottomUI.SetActive(false);
            }
        }
    }

    public void ShouldShowTicket()
    {
        if(!TicketUI.activeSelf)
        {
            TicketUI.SetActive(true);
        }
    }
    public void HideTicket()
    {
        // Because && binds tighter than ||, the ticket panel is hidden when it is active on the
        // home screen, or whenever the launcher is current.
        if (TicketUI.activeSelf && currentUI == HomeUI || currentUI == LauncherUI)
        {
            TicketUI.SetActive(false);
        }
    }

    private void SetLevelPan()
    {
        var pan = LBPan.GetComponent<Pan>();

        // Each of the 20 buttons gets two panel entries: an action that resets its animator, and a
        // 0.2 s scale transition delayed by 0.025 s per index, so button 19 starts at 0.475 s.
        // Each call appends more entries.
        for (int i = 0; i < 20; i++)
        {
            pan.anim.Add(new Pan.Anim());
            pan.anim[pan.anim.Count - 1].mode = Pan.Transition.Action;
            pan.anim[pan.anim.Count - 1].run = new Button.ButtonClickedEvent();
            pan.anim[pan.anim.Count - 1].run.AddListener(levelButtons[i].ResetAnimator);

            pan.anim[pan.anim.Count - 1].delayIn = 0.0f;
            pan.anim[pan.anim.Count - 1].active = Pan.Active.In;

            pan.anim.Add(new Pan.Anim());
            pan.anim[pan.anim.Count - 1].mode = Pan.Transition.ScaleToZero;
            pan.anim[pan.anim.Count - 1].lerpIN = smoothin;
            pan.anim[pan.anim.Count - 1].delayIn = 0.025f * i;
            pan.anim[pan.anim.Count - 1].timeIn = 0.2f;
            pan.anim[pan.anim.Count - 1].rect = levelButtons[i].GetComponent<RectTransform>();
            pan.anim[pan.anim.Count - 1].active = Pan.Active.In; 
        }
    }

    /// <summary>
    /// Works like GoHome, but returns to the mode screen and restarts the menu music, with no
    /// analytics and without touching the end screen.
    /// </summary>
    public void GoMode()
    {
        GameScript.retryFromLost = 0;
        CameraScroller.MoveCamera(0f, true);
        foreach (var sp in I.spots)
        {
            sp.Disable();
        }

        GameScript.Mode.Line.SetActive(false);
        GameScript.Stop();

        PatternManager.Play("Home", I.curtains, curtainsMask);

        AudioCollection.I.StartMusicMenu();


        WinUI.SetActive(false);
        LostUI.SetActive(false);
        ArcadeLostUI.SetActive(false);
        PauseUI.SetActive(false);
        TutoUI.SetActive(false);
        ModeUI.SetActive(true);

        currentUI = ModeUI;
    }

    public void BackLauncher()
    {
        if(LauncherWinUI.activeSelf)
        {
            if (fromWin)
            {
                // After a win, the mode screen opens after a one-second delay. Invoke finds the
                // method by its name, so the string must match GoMode.
                Invoke("GoMode", 1f);
            }
            else
            {
                // Otherwise the lost or pause screen that Restart left is shown again.
                LostUI.SetActive(fromLost);
                PauseUI.SetActive(fromPause);
            }

            LauncherWinUI.SetActive(false);
            LauncherUI.SetActive(false);
        }
            
        else
            GoTo(LevelUI);
    }


    public void ShouldReactivateSquare()
    {
        // The square ad (index 1) returns only while a win, pause or lost screen is up.
        if(WinUI.activeSelf || PauseUI.activeSelf || LostUI.activeSelf)
        {
            ShowPub(1);
        }
    }

    public void Track(string s)
    {
        // Maps button names to analytics calls, and unknown names are ignored.
        if(s == "Play")
        CommonAnalytics.TrackPlay();
        if (s == "GameServices")
            CommonAnalytics.TrackGameServices("Home");
        if (s == "Settings")
            CommonAnalytics.Track(CommonAnalytics.T.HomeSettings);
        if (s == "QuitNo")
            CommonAnalytics.TrackQuitNo();
        if (s == "Home")
            CommonAnalytics.TrackHome();
        if (s == "LevelSelector")
            CommonAnalytics.TrackLevelSelector();
    }

    public void TrackLaunch()
    {
        // Marks the home screen as the launcher's source and reports 1-based pack and level.
        launcherTrack = "Home";
        CommonAnalytics.TrackLauncher("Home", new CommonAnalytics.ModePackLevel("Challenge", Globals.I.current_pack + 1, Globals.I.level+1));
    }
}
