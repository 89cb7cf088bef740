/*
 * Pulses an object's scale as 1 + size × curve, looping at speed. Inflate grows it from near zero
 * to one and then resumes the pulse, while Shrink reduces it to near zero and leaves it there.
 */
using UnityEngine;

public class ScaleAnim : MonoBehaviour {
	
	public AnimationCurve curve;
	public float size;
	public float speed;
	public float speed_shrink;
	public bool direct_start = false;
	
	private float _factor;
	
	private bool _inflating = false;
	
	private bool _shriking = false;
	
	private bool _playing = false;
	
	private void Start () {
		if(!direct_start)
			transform.localScale = new Vector3(0.001f,0.001f,0.001f);
		else transform.localScale = new Vector3(1f,1f,1f);
		_playing = true;
	}
	
	public void Inflate(){
		_playing = false;
		_inflating = true;
		_factor = 0f;
		transform.localScale = new Vector3(0.001f,0.001f,0.001f);
	}
	
	public void Shrink(){
		_playing = false;
		_shriking = true;
		_factor = 0f;
		transform.localScale = new Vector3(1f,1f,1f);
	}
	
	private void Update () {
		// Inflate and Shrink run at speed_shrink, the pulse at speed.
		_factor += Time.deltaTime*(_inflating || _shriking ? speed_shrink : speed);
		
		if(_inflating){
			transform.localScale = Vector3.Lerp(new Vector3(0.001f,0.001f,0.001f),Vector3.one,_factor);
			if(_factor >= 1f){
				_inflating = false;
				_playing = true;
				_factor = 0f;
			}
		}
		
		if(_shriking){
			transform.localScale = Vector3.Lerp(new Vector3(1f,1f,1f),new Vector3(0.001f,0.001f,0.001f),_factor);
			if(_factor >= 1f){
				// No pulse follows a shrink, so the object stays near zero until Inflate.
				_shriking = false;
				_factor = 0f;
			}
		}
		
		if(_playing){
			// E.g. size 0.1 with a curve peak of 1 gives scale 1.1.
			float a = size * curve.Evaluate(_factor);
			transform.localScale = new Vector3(1f+a,1f+a,1f+a);
			
			if(_factor >= 1f){
				_factor = 0f;
			}
		}
		
	}
}
