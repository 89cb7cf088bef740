/*
 * Watches stored player-preference values and turns their changes into achievement submissions
 * that are queued and sent later. Start hooks each serialized observer to its preference's change
 * notification, except on Amazon. Each change divides the value by step, fires onComplete once the
 * maximum is reached, and replaces that observer's pending submission in the shared toSchedule
 * delegate. LateUpdate runs at most every five seconds. Once CollectionEventManager has reported
 * an achievement sync, it runs every queued submission and clears the queue. Incremental
 * achievements send only the difference between the synchronised step count and min(maximum,
 * progress).
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
[ExecuteInEditMode]
public class AchievmentPlayerPref : MonoBehaviour {
    public bool debug;
    /// <summary>
    /// Backing field for shared. Awake sets it in play mode; otherwise shared looks up the first
    /// instance in the scene on demand.
    /// </summary>
    static AchievmentPlayerPref i;
    public static AchievmentPlayerPref shared{
        get{
            if(i==null){
                i= GameObject.FindObjectOfType<AchievmentPlayerPref>();
            }
            return i;
        }
    }

    public GameObject defaultObservable;
    public abstract class ObservableRoot{
        [achievment]
        public string achievment;
        public abstract int getval();
        public bool incremental;
        public int maximum=1;
        public int step = 1;
        public bool debug;

        /// <summary>
        /// The one pending submission this observer has queued; it is swapped out on every change.
        /// </summary>
        private Action exTask;
        public event Action onComplete;
        /// <summary>
        /// Acts only on incremental observers whose maximum is 0, copying the maximum from the
        /// plugin's achievement definition.
        /// </summary>
        public void autocomplete(){
            if(incremental && maximum == 0){
                maximum = PluginScript.Instance.GetAchievment(achievment).maximum;
            }
        }


        public void onchange(int v){
            // Integer division: with step 5, a value of 12 gives progress 2, and any value below
            // step gives 0.
            var progress = v/step;
            if (debug && AchievmentPlayerPref.shared.debug) 
                Debug.Log(achievment+" nouvelle valeur : "+progress);
            // A non-incremental achievement unlocks once progress reaches maximum, which defaults
            // to 1.
            if(progress >= maximum && !incremental){
                if (debug && AchievmentPlayerPref.shared.debug)
                    Debug.Log("SCHEDULE : Envoie de l'achievment non incrémental : " + achievment + " => " + progress);

                // onComplete handlers run once and are then cleared, so later changes do not fire
                // them again.
                if (onComplete != null) {
                    onComplete ();
                    onComplete = null;
                }
                // Removing the previous task before queuing a new one keeps at most one submission
                // per observer, so only the latest progress is sent.
                AchievmentPlayerPref.shared.unSchedule(exTask);
				exTask = () => {
                    if (debug && AchievmentPlayerPref.shared.debug)
                        Debug.Log("Envoie de l'achievment non incrémental : " +achievment + " => "+progress);
                    PluginScript.Instance.submitAchievement(achievment);
				};
				AchievmentPlayerPref.shared.schedule(exTask);
            }else if(incremental){
				if (progress >= maximum && onComplete != null) {
                    onComplete();
                    onComplete = null;
                }
                if (debug && AchievmentPlayerPref.shared.debug)
                    Debug.Log("on veut probablement envoyer un achievment : "+this.achievment +" => "+progress);
				AchievmentPlayerPref.shared.unSchedule(exTask);
				exTask = () => {
					// Nothing is sent for an achievement that is absent from the synchronised step
					// table.
					if(CollectionEventManager.achievments_step.ContainsKey(achievment)){
                        if (debug && AchievmentPlayerPref.shared.debug)
                            Debug.Log("on teste un achievment : "+this.achievment +" => "+progress+" (synchronised value : "+CollectionEventManager.achievments_step[achievment]+" max="+maximum+") ");
                        // Example: synced 3, maximum 10, progress 7 sends an increment of 4 and
                        // records 7. Progress 12 is capped at 10 and sends 7. If the synced value
                        // is already at or above the capped progress, nothing is sent.
                        if (CollectionEventManager.achievments_step[achievment] < Mathf.Min(maximum, progress)){
                            if (debug && AchievmentPlayerPref.shared.debug)
                                Debug.Log("on envoie un achievment : "+this.achievment +" => "+progress+" (synchronised value : "+CollectionEventManager.achievments_step[achievment]+" max="+maximum+") ");
							PluginScript.Instance.submitAchievementIncrement(achievment, Mathf.Max(0, Mathf.Min(maximum, progress) - CollectionEventManager.achievments_step[achievment]));
							CollectionEventManager.achievments_step[achievment] = Mathf.Min(maximum, progress);
						}
					}
				};
				AchievmentPlayerPref.shared.schedule(exTask);
            }
        }
    }
    [Serializable]
    public class ObservableInt : ObservableRoot{
        public ScriptFieldIntObservable preference;
        public override int getval(){
            return preference.f.Get();
        }
    }
    [Serializable]
    public class ObservableArrayInt : ObservableRoot{
        public ScriptFieldPlayerPreferenceArrayInt preference;
        public int index;
        public void onchange(int index, int v){
            // Ignores changes to other slots of the same preference array.
            if(this.index != index){
                return;
            }
            onchange(v);
        }
        public override int getval(){
            return preference.f[index];
        }
    }
    [Serializable]
    public class ObservableArray2DInt : ObservableRoot{
        public ScriptFieldPlayerPreferenceArray2DInt preference;
        public int index1;
        public int index2;
        public void onchange(int index1, int index2, int v){
            if(this.index1 != index1 || this.index2 != index2){
                return;
            }
            onchange(v);
        }
        public override int getval(){
            return preference.f[index1, index2];
        }
    }
    [Serializable]
    public class ObservableBool : ObservableRoot{
        public ScriptFieldPlayerPreferenceBool preference;
        public override int getval(){
            return preference.f.val ? 1 : 0;
        }
        public void onchange(bool b){
            onchange(b?1:0);
        }
    }

	public List<ObservableInt> observers;
    public List< ObservableArrayInt > observersArrayInt;
    public List< ObservableArray2DInt > observersArray2DInt;
    public List< ObservableBool > observersBool;

    /// <summary>
    /// Yields in a fixed order: int, array, 2D array, then bool observers. getAchiev therefore
    /// returns the first match in that order, or null.
    /// </summary>
    public System.Collections.Generic.IEnumerable<ObservableRoot> observables(){
        foreach(var o in observers){
            yield return o;
        }
        foreach(var o in observersArrayInt){
            yield return o;
        }
        foreach(var o in observersArray2DInt){
            yield return o;
        }
        foreach(var o in observersBool){
            yield return o;
        }
    }
    void Awake()
    {
		if (Application.isPlaying) {
		    // In play mode, a second instance destroys itself and its GameObject and keeps the
		    // first. In the editor, outside play mode, nothing is registered.
		    if (i != null && i != this )
		    {
			    Destroy(this);
			    Destroy(gameObject);
			    return;
		    }
		    // DontDestroyOnLoad applies only to root objects, hence the parent check.
		    if(transform.parent == null){
			    DontDestroyOnLoad(this);
		    }
            i = this;
		}
    }

    void Start(){
        // The sync subscription is made even on Amazon, but no observers are hooked there, so
        // nothing gets queued.
        CollectionEventManager.onAchievmentsSync+=onSync;
        if (AndroidPlugin.Core.IsAmazon())
            return;
        foreach(var o in observers){
            o.preference.f.addObserver(o.onchange);
        }
        foreach(var o in observersArrayInt){
            o.preference.f.onchange += o.onchange;
        }
        foreach(var o in observersArray2DInt){
            o.preference.f.onchange += o.onchange;
        }
        foreach(var o in observersBool){
            o.preference.f.onchange += o.onchange;
        }
    }

    bool synchronised;
    void onSync(){
        // Once set, this stays true in this class. Until then, queued submissions accumulate
        // without being sent.
        synchronised = true;
    }

    void schedule(Action a){
        toSchedule += a;
    }
    void unSchedule(Action a){
        toSchedule -= a;
    }

    /// <summary>
    /// Starts as an empty lambda so invoking it never hits a null delegate.
    /// </summary>
    event Action toSchedule = ()=>{};

    public AchievmentPlayerPref.ObservableRoot getAchiev(string achiev){
        foreach(var o in observables ()){
            if (o.achievment == achiev){
                return o;
            }
        }
        return null;
    }

    float lastcheck;
    bool signedin;
    void LateUpdate(){
        // Limits the work below to one pass every five seconds of game time.
        if (Time.time - lastcheck < 5)
            return;
        lastcheck = Time.time;

        if (AndroidPlugin.Core.IsAmazon())
            return;

        if (synchronised){
            // Runs every queued submission, then resets the queue to an empty lambda so none is
            // sent twice.
            toSchedule();
            toSchedule = () => {};
        }
        var newSigned = AndroidPlugin.GameServices.isSignedIn ();
        // Achievements are loaded the first time a sign-in is seen.
        if (newSigned && !signedin){       
            signedin = newSigned;
            if (newSigned)
                AndroidPlugin.GameServices.Achievements.load ();
        }
    }
}
