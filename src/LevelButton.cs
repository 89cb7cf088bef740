/*
 * Drives one level-select button. Its state picks which background images, sprite and text color
 * are shown, and its position among its siblings sets the level number it shows and launches.
 * Launch stores classic mode and this level in Globals, then does one of three things: it wobbles
 * a locked button, offers tickets when fewer than two remain, or opens the launcher screen. The
 * AdvancedButton on the same object is fetched once and reused to swap the click sound for each
 * outcome.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LevelButton : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] protected Image _Background_normal;
    [SerializeField] protected Image _Background_selected;
    [SerializeField] protected Image _Background_selected2;
    [SerializeField] protected Image _Background_selected3;
    [SerializeField] protected Text _Level;


    [SerializeField] protected Sprite[] Sprites;
    [SerializeField] protected Color[] _tColors;

    public AnimationCurve giggle_curve;

    public RefAudioClip click;
    public RefAudioClip blocked;

    AdvancedButton _btn;
    AdvancedButton btn
    {
        get
        {
            if (_btn == null)
                _btn = GetComponent<AdvancedButton>();
            return _btn;
        }
    }

    Enums.ButtonState _state;

    /// <summary>
    /// SELECTED leaves the normal sprite as it was and shows the three selected layers instead.
    /// LOCKED and AVAILABLE show only the normal layer, using sprite and text color 0 or 1, so
    /// Sprites needs at least two entries and _tColors three.
    /// </summary>
    public Enums.ButtonState state
    {
        get { return _state; }
        set
        {
            _state = value;
            switch (_state)
            {
                case Enums.ButtonState.LOCKED:
                    _Background_normal.enabled = true;
                    _Background_selected.enabled = false;
                    _Background_selected2.enabled = false;
                    _Background_selected3.enabled = false;
                    _Background_normal.sprite = Sprites[0];
                    _Level.color = _tColors[0];
                    break;
                case Enums.ButtonState.AVAILABLE:
                    _Background_normal.enabled = true;
                    _Background_selected.enabled = false;
                    _Background_selected2.enabled = false;
                    _Background_selected3.enabled = false;
                    _Background_normal.sprite = Sprites[1];
                    _Level.color = _tColors[1];
                    break;
                case Enums.ButtonState.SELECTED:
                    _Background_normal.enabled = false;
                    _Background_selected.enabled = true;
                    _Background_selected2.enabled = true;
                    _Background_selected3.enabled = true;
                    _Level.color = _tColors[2];
                    break;
            }
        }
    }

    int _l;

    public int level
    {
        get { return _l; }
        set
        {
            _l = value;

            // The label is one-based: level 0 shows "1".
            _Level.text = (_l + 1).ToString();

        }
    }

    // Use this for initialization
    void Start()
    {
        // Both values come from the sibling index, so reordering buttons under their parent
        // renumbers them.
        name = transform.GetSiblingIndex().ToString();
        level = transform.GetSiblingIndex();
    }

    public void ResetAnimator()
    {
        StartCoroutine(anim());
    }

    IEnumerator anim()
    {
        GetComponent<Animator>().enabled = false;
        yield return new WaitForSeconds(0.7f);
        GetComponent<Animator>().enabled = true;
    }

    public void Launch()
    {
        // Mode and level are stored before the lock and ticket checks, so even a refused press
        // overwrites them.
        Globals.I.mode = Enums.eGameMode.Classic;
        Globals.I.level = level;
        if (state == Enums.ButtonState.LOCKED && !Globals.I.AllUnlocked)
        {
            btn.clipSound = blocked;
            StartCoroutine(GiggleLock());
        }
        else if (Globals.I.tickets.GetCount() < 2)
        {
            if (UnityAdsManager.I.isUnityAdsReadyTicket())
            {
                UnityAdsManager.I.AskForTickets();
            }
            else
            {
                UIManager.I.InfoUI.SetActive(true);
            }
        }
        else
        {
            btn.clipSound = click;
            UIManager.I.GoTo(UIManager.I.LauncherUI);
        }
    }

    IEnumerator GiggleLock()
    {
        float _d = 0;
        // Runs for about one second of frame time. The curve maps progress to a z rotation between
        // +15 and -15 degrees, so a curve value of 0.5 gives 0.
        while (_d < 1)
        {
            _d += Time.deltaTime;
            transform.eulerAngles = Vector3.Lerp(new Vector3(0, 0, 15), new Vector3(0, 0, -15), giggle_curve.Evaluate(_d));
            yield return new WaitForEndOfFrame();
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {

    }
}
