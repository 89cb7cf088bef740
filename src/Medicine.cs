using UnityEngine;

/// <summary>
/// Appears once when bubbles die; tapping it makes the mode revive the dead and delete it.
/// </summary>
public class Medicine : AbstractBonusMalus {
	public GameObject outline;

	/// <summary>
	/// Shows the outline, as the tutorial's medicine step does.
	/// </summary>
	public bool outlined {
		set { outline.SetActive(value); }
	}

	public override void WakeMeUp(){
		base.WakeMeUp();
		Drop();
	}
}
