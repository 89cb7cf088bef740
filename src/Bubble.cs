/*
 * Drives one bubble through its life, reusing the same object each time. WakeMeUp resets its flags
 * and places it either above the highest bubble or near a given point. The trigger callbacks keep
 * the colliding list of touching colliders, which every neighbour query and spread method reads.
 * SpreadCollision flood-fills same-coloured neighbours, using tagged as its visited mark. Explode,
 * DieNow and the countdown end in DeleteMe, which parks the bubble off to the side and then flags
 * Deleted for the spawner. Property setters switch child objects, sprites and sorting orders to
 * match the state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Bubble : Spawnable
{
    /// <summary>
    /// Indexed by (int)bbColor in both the dead and bbColor setters, so it needs an entry for every
    /// colour value in use.
    /// </summary>
    public Sprite[] bubble_sprites;
    public Sprite[] eyes_sprites;
    public GameObject GlassesGO;
    public Sprite deadBody;
    public GameObject OutlineBubble;
    public GameObject OutlineEyes;
    public GameObject PaintedGO;
    public SpriteRenderer FrozeGO;
    public float speed_inflating;
    /// <summary>
    /// WakeMeUp picks one of these at random as the uniform scale. With an empty array the index 0
    /// from Random.Range(0, 0) throws.
    /// </summary>
    public float[] validSize;
    public CircleCollider2D bbCollider;
    /// <summary>
    /// Colliders touching this trigger right now. Entries can turn null when their object is
    /// destroyed, which is why every loop over it skips nulls.
    /// </summary>
    public List<Collider2D> colliding;
    /// <summary>
    /// Visited mark for SpreadCollision and SpreadIceCollison. While it is set, OnTriggerEnter2D
    /// records no new contacts. The dead and outlined setters and WakeMeUp clear it.
    /// </summary>
    public bool tagged = false;
    /// <summary>
    /// While true, both trigger callbacks return at once, so colliding stays as it was.
    /// </summary>
    public bool inPachinko = false;

    public SpriteRenderer sp_body, sp_eyes;

    private bool _dead, _frozen, _painted;

    Spawner<Bubble> spawner;

    public bool dead
    {
        get { return _dead; }
        // Switches between deadBody and the colour sprite, and clears tagged either way.
        set
        {
            _dead = value;
            sp_body.sprite = _dead ? deadBody : bubble_sprites[(int)bbColor];
            tagged = false;
        }
    }

    public bool frozen
    {
        get { return _frozen; }
        // Setting it to true plays the ice sound each time, even if the bubble is already frozen.
        set
        {
            _frozen = value;
            FrozeGO.gameObject.SetActive(_frozen);

            if (_frozen) {
                SoundEventManager.I.PlayMulti(AudioCollection.I.malus_ice,0);
            }
        }
    }

    public bool painted {
        get { return _painted; }
        set
        {
            _painted = value;
            PaintedGO.SetActive(_painted);
        }
    }

    Enums.eBBColor _color;
    public Enums.eBBColor bbColor
    {
        get { return _color; }
        set
        {
            _color = value;
            sp_body.sprite = bubble_sprites[(int)_color];
        }
    }

    Rigidbody2D _rbody;//for optimization
    /// <summary>
    /// Looked up once and cached, because DeleteMe, Explode and WakeMeUp all reach it.
    /// </summary>
    Rigidbody2D rigidBody
    {
        get
        {
            if (_rbody == null)
            {
                _rbody = GetComponent<Rigidbody2D>();
            }
            return _rbody;
        }
    }

    IEnumerator inflating_routine;
    bool _inflating;
    public bool inflating
    {
        get
        {
            return _inflating;
        }
        // The setter does nothing while the GameObject is inactive, since coroutines can't start
        // then. Setting it to false only stops the running routine.
        set
        {
            if (!gameObject.activeSelf)
            {
                return;
            }
            // A running inflation is stopped first, so only one routine grows the bubble.
            if(_inflating)
            {
                StopCoroutine(inflating_routine);
            }
            _inflating = value;
            if(_inflating)
            {
                inflating_routine = InflateBubble();
                StartCoroutine(inflating_routine);
                SoundEventManager.I.PlayMulti(AudioCollection.I.bubble_inflating,0);
            }
        }
    }

    bool _exploding;
    public bool exploding
    {
        get
        {
            return _exploding;
        }
        set
        {
            _exploding = value;
        }
    }

    bool _glasses;
    public bool glasses
    {
        get{
            return _glasses;
        }
        set{
            _glasses = value;
            GlassesGO.SetActive (_glasses);
        }
    }

    bool _outlined;
    public bool outlined
    {
        get
        {
            return _outlined;
        }
        // Raises or lowers the sorting orders together so they keep their layering: body 1 or -2,
        // glasses 2 or 0, ice 3 or 1. It also resets the outline colour to white and clears
        // tagged.
        set
        {
            _outlined = value;
            tagged = false;
            OutlineBubble.SetActive (_outlined);
            sp_body.sortingOrder = _outlined ? 1 : -2;
            GlassesGO.GetComponent<SpriteRenderer> ().sortingOrder = _outlined ? 2 : 0;
            FrozeGO.sortingOrder = _outlined ? 3 : 1;

            OutlineBubble.GetComponent<SpriteRenderer>().color = Color.white;
        }
    }

    int depth;

    /// <summary>
    /// WakeMeUp also creates the list when it is still null, in case it runs before Start.
    /// </summary>
    void Start()
    {
        colliding = new List<Collider2D>();
    }

    /// <summary>
    /// Matches ColorBomb components found in the children of each touching collider against
    /// bbColor. It looks one level deep only and tags nothing.
    /// </summary>
    public System.Collections.Generic.List<ColorBomb> SpreadBomb()
    {
        List<ColorBomb> bubbles = new List<ColorBomb>();
        
        foreach (Collider2D col in colliding)
        {
            if (col == null || col.gameObject == null) { continue; }

            ColorBomb bb = col.GetComponentInChildren<ColorBomb>();
            if (bb != null)
            {
                if (bb.color == bbColor)
                {
                    bubbles.Add(bb);
                }

            }
        }

        return bubbles;
    }

    bool _falling;
    public bool falling
    {
        get
        {
            return _falling;
        }
        set { _falling = value; }
    }

    bool _playSound;
    public Vector3 lastPosition;
    public Vector3 currentPosition;
    /// <summary>
    /// Resets the flags, then places the bubble at a random x in [-50, 50]. Its height starts at
    /// -350, or when fromUp at 50 above the top of the camera view in parent space, and is then
    /// raised to the highest localPosition.y among all other Bubbles. Example: view top at 400
    /// gives 450, but a bubble at 600 lifts it to 600.
    /// </summary>
    public void WakeMeUp(Spawner<Bubble> sp, int d, bool fromUp = true)
    {
        spawner = sp;
        Deleted = false;
        tagged = false;
        _playSound = false;
        frozen = false;
        exploding = false;
        outlined = false;

        inPachinko = false;
        if(FeatureChecker.IntermediateStateOn())
        {
            // Random.Range(0, 10) gives an int from 0 to 9, so glasses appear on one wake in ten.
            glasses = Random.Range(0, 10) < 1 ? true : false;
        }

        float _top = -350;
        if (fromUp)
        {
            // The top-right viewport corner, turned into a parent-local point; the bubble spawns
            // 50 units above it.
            Vector3 temp = Camera.main.ViewportToWorldPoint(new Vector3(1, 1, Camera.main.nearClipPlane));
            temp = transform.parent.InverseTransformPoint(temp);
            _top = temp.y + 50;
        }

        Bubble[] bbs = FindObjectsOfType<Bubble>();
        foreach (Bubble bb in bbs)
        {
            if (bb == this)
            {
                continue;
            }
            _top = Mathf.Max(_top, bb.transform.localPosition.y);   
        }

        transform.localPosition = new Vector2( Random.Range(-50f,50f),_top);
        // The collider starts almost at zero and UpdateColliderSize grows it over about a second.
        bbCollider.radius = 0.001f;
        StartCoroutine(UpdateColliderSize());

        float size = validSize[Random.Range(0, validSize.Length)];
        transform.localScale = new Vector2(size, size);
        transform.localRotation = Quaternion.identity;
        rigidBody.WakeUp();
        rigidBody.isKinematic = false;

        // Clearing the list stops contacts from the previous life carrying over.
        if (colliding == null)
        {
            colliding = new List<Collider2D>();
        } else { 
            colliding.Clear ();
        }

        // Seeds the falling check that LateUpdate repeats every 0.25 s.
        lastPosition = transform.localPosition;
        falling = true;
    }

    /// <summary>
    /// Places the bubble at the given point with ±10 of x jitter; Explode uses this overload.
    /// Unlike the fromUp overload, it leaves lastPosition and falling unchanged.
    /// </summary>
    public void WakeMeUp(Spawner<Bubble> sp, int d, Vector3 from)
    {
        spawner = sp;
        Deleted = false;
        tagged = false;
        _playSound = false;
        frozen = false;
        exploding = false;
        outlined = false;
        inPachinko = false;

        if (FeatureChecker.IntermediateStateOn())
        {
            glasses = Random.Range(0, 10) < 1 ? true : false;
        }

        from.x += Random.Range(-10f,10f);

        transform.localPosition = from;
        bbCollider.radius = 0.001f;
        StartCoroutine(UpdateColliderSize());

        float size = validSize[Random.Range(0, validSize.Length)];
        transform.localScale = new Vector2(size, size);
        transform.localRotation = Quaternion.identity;
        rigidBody.WakeUp();
        rigidBody.isKinematic = false;

        if (colliding == null)
        {
            colliding = new List<Collider2D>();
        }
        else
        {
            colliding.Clear();
        }
    }

    /// <summary>
    /// Collider names containing "body" are never recorded, and Contains keeps each collider in the
    /// list only once.
    /// </summary>
    protected void OnTriggerEnter2D(Collider2D col)
    {
        if(tagged  || inPachinko) { return;  }
        // not wall nor the deadbody :(
        if ( !colliding.Contains( col ) && !col.name.Contains("body") ) {

            colliding.Add (col);
            if (!_playSound)
            {
                _playSound = true;
            }
        }
    }

    protected void OnTriggerExit2D(Collider2D col)
    {
        if (inPachinko) { return; }
        if (colliding.Contains(col) && !col.name.Contains("body"))
        {
            colliding.Remove(col);
        }
    }

    /// <summary>
    /// Depth-first flood fill over neighbours with the same colour that are not dead, frozen or
    /// painted. Each bubble tags itself before it recurses, so none is added twice. Example: A
    /// touches B and C, and B touches C. A recurses into B, B takes C, and back in A, C is already
    /// tagged, giving [A, B, C]. Tags stay set until something clears them.
    /// </summary>
    public List<Bubble> SpreadCollision(){

        List<Bubble> bubbles = new List<Bubble>();
        bubbles.Add (this);
        tagged = true;
        foreach (Collider2D col in colliding) {

            if (col == null) { continue; }

            Bubble bb = col.GetComponent<Bubble>();
            if (bb != null) {

                if ( bb.bbColor == bbColor && !bb.tagged && !bb.dead && !bb.frozen && !bb.painted) {
                    List<Bubble> newBubbles = bb.SpreadCollision ();
                    foreach (Bubble otherbb in newBubbles) {
                        bubbles.Add (otherbb);
                    }
                }
            }

        }

        return bubbles;
    }

    /// <summary>
    /// Looks at direct neighbours only: each untagged frozen one is tagged and returned, with no
    /// recursion.
    /// </summary>
    public List<Bubble> SpreadIceCollison(){

        List<Bubble> bubbles = new List<Bubble>();
        
        foreach (Collider2D col in colliding) {

            if (col == null) { continue; }

            Bubble bb = col.GetComponent<Bubble>();
            if (bb != null) {

                if ( !bb.tagged && bb.frozen) {
                    bb.tagged = true;
                    bubbles.Add (bb);
                }
            }

        }

        return bubbles;
    }

    /// <summary>
    /// Uses the same filter as SpreadCollision and is true once two neighbours match, which makes a
    /// group of at least three counting this bubble.
    /// </summary>
    public bool TestSpread(){
        
        int s = 0;
        foreach (Collider2D col in colliding){

            if (col == null) { continue; }
            
            Bubble bb = col.GetComponent<Bubble>();
            if (bb != null) {
                if ( bb.bbColor == bbColor && !bb.tagged && !bb.dead && !bb.frozen && !bb.painted) {
                    s++;
                }
            }

        }

        return s > 1;
    }

    /// <summary>
    /// Returns the number of neighbours that TestSpread compares with 1.
    /// </summary>
    public int CountSpread(){

        int bubbles = 0;

        foreach (Collider2D col in colliding) {

            if (col == null) { continue; }

            Bubble bb = col.GetComponent<Bubble>();
            if (bb != null) {
                if ( bb.bbColor == bbColor && !bb.tagged && !bb.dead && !bb.frozen && !bb.painted) {
                    bubbles ++;
                }
            }

        }

        return bubbles ;
    }

    /// <summary>
    /// Picks a random touching collider and redraws at most 500 times while the pick is null. It
    /// returns null if the list is empty, if every draw is null, or if the picked collider has no
    /// Bubble.
    /// </summary>
    public Bubble SpreadIce(){

        if(colliding.Count == 0){
            return null;
        }
        
        Collider2D random = colliding [Random.Range (0, colliding.Count)];
        int mb = 0;
        while (random == null && mb ++ < 500) {
            random = colliding [Random.Range (0, colliding.Count)];
            if (random != null) {
                if (random.GetComponent<Bubble> ()) {
                    return random.GetComponent<Bubble> ();
                }
            } else {
                continue;
            }
        }
        
        if (random != null && random.GetComponent<Bubble> ()) {
            return random.GetComponent<Bubble> ();
        }

        return null;
    }

    /// <summary>
    /// Counts touching bubbles whatever their state.
    /// </summary>
    public int Neighbour(){

        int i = 0;
        foreach (Collider2D col in colliding) {

            if (col == null) { continue; }
            
            Bubble bb = col.GetComponent<Bubble>();
            if (bb) {
                i++;
            }

        }

        return i;
    }

    /// <summary>
    /// Recolours every touching bubble, dead, frozen or painted ones included.
    /// </summary>
    public void SpreadColor() {
        
        foreach (Collider2D col in colliding) {

            if (col == null) { continue; }
            
            Bubble bb = col.GetComponent<Bubble>();
            if (bb) {
                bb.bbColor = bbColor;
            }

        }
    }

    public int IcedNeighbour() {
        int i = 0;
        foreach (Collider2D col in colliding) {

            if (col == null) { continue; }
            
            Bubble bb = col.GetComponent<Bubble>();
            if (bb && bb.frozen) {
                i++;
            }

        }

        return i;
    }

    public int DeadNeighbour() {

        int i = 0;
        foreach (Collider2D col in colliding) {

            if (col == null) { continue; }
            
            Bubble bb = col.GetComponent<Bubble>();
            if (bb && bb.dead) {
                i++;
            }

        }

        return i;
    }

    public bool CollideWith(Collider2D col){
        return colliding.Contains(col);
    }

    /// <summary>
    /// Dead bubbles ignore this. A bubble with glasses only loses them on the first hit and pops on
    /// a later one. With exploding set and noMalus false, five new bubbles spawn at this position
    /// with colours from the mode before this one is removed.
    /// </summary>
    public void Explode(bool noMalus = false)
    {
        if(dead) { return; }
        if (glasses)
        {
            tagged = false;
            glasses = false;

            //  si on spam les bulles le son s'arrete trop tot, 
            //  j'ajoute ca pour que le son s'arrete pas :)
  
            if(!SoundEventManager.I.findcfg(AudioCollection.I.bubble_removeglasses).isPlaying)
            {
                SoundEventManager.I.Play(AudioCollection.I.bubble_removeglasses);
            }
            return;
        }

        Globals.I.poppedBubble.val ++;

        if (!noMalus && exploding) {

            SoundEventManager.I.PlayMulti (AudioCollection.I.bubble_multiplicating);

            for (int i = 0; i < 5; i++) {
                Bubble bb = spawner.Allocate ();
                bb.WakeMeUp (spawner, AbstractMode.bbDepth++, transform.localPosition);
                bb.bbColor = GameScript.Mode.ColorAssignation ();
                spawner.Update ();
            }
        }

        rigidBody.isKinematic = true;
        StartCoroutine(DeleteMe(true));
    }

    /// <summary>
    /// Moving to (1000, 0) takes the bubble out of play at once, but Deleted and spawner.Update
    /// only come after the next fixed update. colliding is emptied last.
    /// </summary>
    public IEnumerator DeleteMe(bool fx)
    {
        if(fx)
        {
            FXManager.Disappearance(transform);
        }
        transform.localPosition = new Vector2(1000, 0);
        rigidBody.Sleep();
        if(inflating) {
            StopCoroutine(inflating_routine);
        }
        yield return new WaitForFixedUpdate();
        Deleted = true;
        spawner.Update();
        colliding.Clear();
    }

    /// <summary>
    /// update the collision radius through time
    /// </summary>
    /// <returns>The collider size.</returns>
    IEnumerator UpdateColliderSize()
    {
        float _factor = 0f;
        while (_factor < 1)
        {
            _factor += Time.deltaTime;
            bbCollider.radius = Mathf.Lerp(0.01f, 1.24f, _factor);
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// inflate a bubble from village people bonus
    /// </summary>
    /// <returns>The bubble.</returns>
    IEnumerator InflateBubble()
    {
        while (transform.localScale.x < 82 && transform.localScale.y < 82)
        {
            Vector3 v = transform.localScale;
            v.x += speed_inflating;
            v.y += speed_inflating;
            v.z += speed_inflating;
            transform.localScale = v;
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Holds the running countdown so that ResetCountdownToDie and DieNow can stop it.
    /// </summary>
    public IEnumerator dying;
  
    /// <summary>
    /// After t seconds of scaled time, removes the bubble without the disappearance effect.
    /// </summary>
    public IEnumerator CountdownToDie(float t = 10f){
        yield return new WaitForSeconds (t);
        StartCoroutine(DeleteMe(false));
    }

    public void ResetCountdownToDie(float t){
        if (dying != null) {
            StopCoroutine (dying);
        }
        dying = CountdownToDie(t);
        StartCoroutine (dying);
    }

    public void DieNow(){
        if (dying != null) {
            StopCoroutine (dying);
        }
        StartCoroutine(DeleteMe(true));
    }

    float lastFallingCheck = 0;
    /// <summary>
    /// Every 0.25 s compares the position with the previous sample. Moving more than 5 units in
    /// that window counts as falling; 3 units does not.
    /// </summary>
    void LateUpdate()
    {
        lastFallingCheck += Time.deltaTime;
        if (lastFallingCheck > 0.25f)
        {
            lastPosition = currentPosition;
            currentPosition = transform.localPosition;
            falling = Mathf.Abs(Vector3.Distance(lastPosition, currentPosition)) > 5;

            lastFallingCheck = 0;
        }
    }

    /// <summary>
    /// Artiste variation with ice
    /// </summary>
    public void SetTemporalyPainted()
    {
        painted = true;
        StartCoroutine(Unpaint());
    }

    IEnumerator Unpaint()
    {
        // _t adds deltaTime once per loop. While GameScript.Playing is false, each loop spends one
        // extra frame that adds nothing.
        float _t = 0;
        while (_t <= 10)
        {
            if (!GameScript.Playing)
            {
                yield return new WaitForEndOfFrame();
            }
            _t += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        painted = false;
    }
}
