/*
 * Spins the object every LateUpdate by speed degrees per frame about each enabled local axis;
 * Start negates speed once when clockwise is false, reversing the spin.
 */
using UnityEngine;

public class InfiniteRotate : MonoBehaviour {
	public bool clockwise;
	public float speed;
	
	private float _d = 0f;
	
	public bool RotateX;
	public bool RotateY;
	public bool RotateZ;
	
	// Use this for initialization
	void Start () {
		if (!clockwise)
			speed *= -1;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if (clockwise)
			_d += Time.deltaTime / speed;
		else
			_d -= Time.deltaTime / speed;

		if (_d > 1)
			_d = 0;
		if (_d < 0)
			_d = 1;

		if (RotateX)
			transform.Rotate(Vector3.right, speed);
		
		if (RotateY)
			transform.Rotate(Vector3.up, speed);
		
		if (RotateZ)
			transform.Rotate(Vector3.forward, speed);
	}
}
