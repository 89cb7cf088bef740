/*
 * Cancels the parent's local rotation each frame, so this object keeps the grandparent's
 * orientation.
 */
using UnityEngine;

public class ShadowRotation : MonoBehaviour {
	
	void Update () {
		transform.localRotation = Quaternion.Inverse(transform.parent.localRotation);
	}
}
