/*
 * Runs Arcade mode, where bubble waves keep spawning until a resting bubble rises above the line.
 * Init places the line, records its height in maxY and starts a 35-bubble opening wave. After
 * that, Gameloop starts a new wave each time a random delay runs out, handles clicks, and checks
 * for game over. The count of cleared bubbles sets ind, which picks the upper bound of that delay
 * from maxTime. Setting DiscoTime true swaps wave spawning for a steady disco coroutine, and
 * setting it false undoes that.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/**
 * Manages Arcade mode
 */
public class Arcade : AbstractMode
{
    public GameObject DiscoBall;
    /// <summary>
    /// Indexed by ind, which reaches 4 at 100 cleared bubbles, so this array needs at least five
    /// entries or the spawn delay draw goes out of range.
    /// </summary>
    public float[] maxTime;
    public Text labelScore;

    /// <summary>
    /// Random.Range with ints excludes its maximum, so the +1 in SpawningBubble gives waves of 5 to
    /// 8 bubbles.
    /// </summary>
    private int _minBubble = 5;
    private int _maxBubble = 8;

    private IEnumerator DiscoRoutine;
    private bool _discoTime;
    /// <summary>
    /// True starts SpawingDiscoBubble and lowers chain_need to 1; false stops the coroutine stored
    /// in DiscoRoutine and sets chain_need back to 3. Each true assignment starts a fresh coroutine
    /// and replaces DiscoRoutine.
    /// </summary>
    public bool DiscoTime
    {
        get { return _discoTime; }
        set
        {
            _discoTime = value;
            if (_discoTime)
            {
                DiscoRoutine = SpawingDiscoBubble();
                StartCoroutine(DiscoRoutine);
                PatternManager.Play("Disco", UIManager.I.curtains, UIManager.I.curtainsMask);
                PatternManager.I.PlayPachinko();
                Globals.I.nightfever.val++;

                AudioCollection.StartMusicDisco();
                AudioCollection.FadeVolumeIG(0, 0);
                DiscoBall.SetActive(true);
                DiscoBall.GetComponent<AnimBouleHome>().PlayDown();

                foreach (SpotlightScript sp in UIManager.I.spots)
                    sp.WinLight();

                chain_need = 1;
                labelScore.color = new Color(1, 234.0f / 255.0f, 0);
                labelScore.GetComponent<ScaleAnim>().enabled = true;
            }
            else
            {
                // False can arrive before disco ever started, for example on game over in
                // Gameloop, so DiscoRoutine may still be null.
                if (DiscoRoutine != null)
                    StopCoroutine(DiscoRoutine);

                PatternManager.StopPachinko();

                AudioCollection.StopMusicDisco();
                AudioCollection.FadeVolumeIG(1, 0);
                DiscoBall.GetComponent<AnimBouleHome>().PlayUp();
                chain_need = 3;

                foreach (SpotlightScript sp in UIManager.I.spots)
                    sp.Disable();

                labelScore.color = new Color(48.0f / 255.0f, 1, 185.0f / 255.0f);
                labelScore.GetComponent<ScaleAnim>().enabled = false;
            }
        }

    }

    private float _minSpawn = 2f;
    private float maxY;
    private float _nextSpawn;
    private float _currentSpawn;
    private float _previousHeight = 0f;

    private float _maxSpawn;
    private int ind;

    private int _deletedBubbles;
    /// <summary>
    /// Maps the cleared count to ind: for example, 45 cleared bubbles is below 60 but not below 30,
    /// so ind is 2 and delays are drawn between 2 and maxTime[2].
    /// </summary>
    private int deleted_bubbles
    {
        get { return _deletedBubbles; }
        set
        {
            _deletedBubbles = value;
            if (_deletedBubbles < 12) ind = 0;
            else if (_deletedBubbles < 30) ind = 1;
            else if (_deletedBubbles < 60) ind = 2;
            else if (_deletedBubbles < 100) ind = 3;
            else ind = 4;
        }
    }

    /**
     * Init values
     * Start level
     */
    public override void Init(GameObject s)
    {
        base.Init(s);
        UIManager.SetGoal(Enums.eGoal.Combo);
        Gate.enabled = true;

        Line.SetActive(true);
        Line.transform.localPosition = new Vector3(0, 545, 0);
        timer = 90f;
        _startTimer = 90f;
        score = 0;
        maxBubble = 40;
        startIce = 5f;
        // Read after Line is moved to 545, so maxY is the line's new world height, which
        // CheckGameOver tests against.
        maxY = Line.transform.position.y;
        _fullTime = 0;

        StartCoroutine(spawn_routine = SpawningBubble(35));
        FeatureChecker.DesactivateAll();
        FeatureChecker.ActivateArcade();
        // Resets ind to 0 before the first delay is drawn from maxTime[ind].
        deleted_bubbles = 0;
        _nextSpawn = Random.Range(_minSpawn, maxTime[ind]);
    }

    public override void CleanLevel()
    {
        base.CleanLevel();
    }

    /**
     * Game loop
     */
    public override Enums.eGameState Gameloop()
    {
        _currentSpawn += Time.deltaTime;
        _fullTime += Time.deltaTime;

        // These counters go up on every frame past 300 and 600 seconds, not just once.
        if (_fullTime >= 300f)
            Globals.I.iwillsurvive.val++;
        if (_fullTime >= 600f)
            Globals.I.stayinalive.val++;

        if (_currentSpawn >= _nextSpawn)
        {
            // Overwrites spawn_routine, so if an earlier wave is still spawning, game over stops
            // only this newest one.
            spawn_routine = SpawningBubble();
            StartCoroutine(spawn_routine);
            _currentSpawn = 0;
            _nextSpawn = Random.Range(_minSpawn, maxTime[ind]);
        }

        if (Input.GetMouseButtonDown(0))
        {
            Vector2 touchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // A zero direction makes the ray return whatever collider lies under the touch point.
            RaycastHit2D hit2D = Physics2D.Raycast(touchPos, Vector2.zero);
            if (hit2D.collider != null)
            {
                CheckHitBubble(hit2D);
                CheckHitBonus(hit2D);
            }
        }

        if (CheckGameOver())
        {
            if (spawn_routine != null)
                StopCoroutine(spawn_routine);
            Line.SetActive(false);
            DiscoTime = false;
            return Enums.eGameState.Over;
        }

        return Enums.eGameState.Normal;
    }

    public override void CheckHitBubble(RaycastHit2D hit)
    {
        base.CheckHitBubble(hit);
        deleted_bubbles += BBCount;
        // _previousHeight comes from the last CheckGameOver; if the highest resting bubble is
        // within 1 unit of maxY when a bubble is hit, itwasclose goes up.
        if (maxY - _previousHeight < 1f) Globals.I.itwasclose.val++;
    }
    public override void CheckHitBonus(RaycastHit2D hit, bool onlymed = false)
    {
        base.CheckHitBonus(hit, false);
    }
    public override void CheckBubble()
    {
    }

    /**
     * Spawning bubbles waves
     */
    protected override IEnumerator SpawningBubble(int howMuch = 0)
    {
        if (!DiscoTime)
        {
            // A positive howMuch gives a fixed count, as with Init's 35; otherwise the count is
            // random. During disco no bubbles spawn, but the cleanup below still runs.
            int r = howMuch > 0 ? howMuch : Random.Range(_minBubble, _maxBubble + 1);
            for (int i = 0; i < r; ++i)
            {
                Bubble bb = sp_bubble.Allocate();
                bb.WakeMeUp(sp_bubble, AbstractMode.bbDepth++, true);
                bb.bbColor = ColorAssignation();
                sp_bubble.Update();
                if (FeatureChecker.ExplodingBubbleOn())
                {
                    // Random.Range(0, 100) gives 0 to 99, so below 20 means a 20 percent chance.
                    int ra = Random.Range(0, 100);
                    if (ra < 20) bb.exploding = true;
                }

                yield return new WaitForSeconds(0.01f);

            }
        }
        // Clearing the reference tells Gameloop the wave has finished. The delayed call goes to
        // the empty override below.
        spawn_routine = null;
        Invoke("CheckBlockingSituation", 1f);
    }

    /**
     * Assign a color to a bubble
     */
    public override Enums.eBBColor ColorAssignation()
    {
        return base.ColorAssignation();
    }

    /**
     * Checking if game is over
     */
    private bool CheckGameOver()
    {
        // Starts at 0, so if there are no bubbles or all are below zero, _previousHeight becomes
        // 0. Only non-falling bubbles with a radius of 0.65 or more end the game.
        float highest = 0;
        foreach (Transform t in sp_bubble.Root.transform)
        {
            Bubble b = t.GetComponent<Bubble>();
            if (!b.falling)
                highest = Mathf.Max(t.position.y, highest);
            if (!b.falling && t.position.y > maxY && b.bbCollider.radius >= 0.65f) return true;
        }
        _previousHeight = highest;

        return false;
    }

    /*
     * Returns a bonus depending of ratio
     */
    protected override Enums.eBonus GetBonusRatio()
    {
        float ratioZapColor = 15;
        float ratioAfro = 10;
        float ratioMostColor = 1;
        float ratioDisco = 3;
        float ratioNone = (100 - ratioZapColor - ratioAfro - ratioMostColor - ratioDisco);

        // The weights fill a 100-entry list: 15 ZapColor, 10 Afro, 3 Disco, 1 MostColorStays and
        // 71 None. During disco, Disco is left out, leaving 97 entries.
        List<Enums.eBonus> list = new List<Enums.eBonus>();
        for (int i = 0; i < ratioZapColor; ++i)
            list.Add(Enums.eBonus.ZapColor);
        for (int i = 0; i < ratioAfro; ++i)
            list.Add(Enums.eBonus.Afro);
        if (!DiscoTime)
        {
            for (int i = 0; i < ratioDisco; ++i)
                list.Add(Enums.eBonus.Disco);
        }
        for (int i = 0; i < ratioMostColor; ++i)
            list.Add(Enums.eBonus.MostColorStays);
        for (int i = 0; i < ratioNone; ++i)
            list.Add(Enums.eBonus.None);
        return list[Random.Range(0, list.Count)];
    }

    /**
     * Spawning bubbles for DiscoTime
     */
    private IEnumerator SpawingDiscoBubble()
    {
        // Runs until DiscoTime is set false. It pauses while the game isn't playing or while 75 or
        // more bubbles exist, and otherwise adds one bubble every 0.1 seconds.
        while (true)
        {
            while (!GameScript.Playing)
                yield return new WaitForEndOfFrame();
            while (sp_bubble.Count >= 75)
                yield return new WaitForEndOfFrame();
            Bubble bb = sp_bubble.Allocate();
            bb.WakeMeUp(sp_bubble, AbstractMode.bbDepth++, true);
            bb.bbColor = ColorAssignation();
            sp_bubble.Update();
            if (FeatureChecker.ExplodingBubbleOn())
            {
                int ra = Random.Range(0, 100);
                if (ra < 20) bb.exploding = true;
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    public override void ShowTuto()
    {
        // The tutorial shows only while the flag is set, and the flag is cleared straight after.
        if (Globals.I.first_arcade.val)
        {
            GetComponent<TutoScript>().ShowTuto(13);
            Globals.I.first_arcade.val = false;
        }
    }

    protected override void ManageBonus(bool isOk)
    {
        // No bonuses are handled while disco is active.
        if (DiscoTime) return;
        base.ManageBonus(isOk);
    }
    /// <summary>
    /// Empty, so the delayed call from SpawningBubble does nothing in this mode.
    /// </summary>
    protected override void CheckBlockingSituation()
    {
    }
}
