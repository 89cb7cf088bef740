/*
 * Twinkle effect: after a random wait between minT and maxT seconds, it scales from near zero to
 * full size and back, then waits again; OnEnable restarts it hidden.
 */
using UnityEngine;

public class LusterTwinkle : MonoBehaviour {
	
	public float minT = 0.25f;
	public float maxT = 1f;
	private Transform t;
	
	private float next_twinkle;
	
	private Vector3 small = new Vector3(0.0001f,0.0001f,0.0001f);
	
	private float _factor;
	
	private float dir;
	
	private bool twinkle = false;
	
	private void OnEnable(){
		t = transform;
		twinkle = false;
		_factor = 0f;
		next_twinkle = UnityEngine.Random.Range(minT,maxT);
		t.localScale = small;
	}
	
	private void Update(){
		if(!twinkle){
			_factor += Time.deltaTime;
			twinkle = _factor >= next_twinkle;
			if(twinkle){
				_factor = 0f;
				dir = 1f;
			}
		}
		
		if(twinkle){
			// At 2 per second each half lasts 0.5 s; growth starts in the same frame the wait
			// ends.
			_factor += Time.deltaTime*dir*2f;
			t.localScale = Vector3.Lerp(small,Vector3.one,_factor);
			if(_factor >= 1f && dir == 1f){
				dir = -1f;
			}else if(_factor <= 0f && dir == -1f){
				twinkle = false;
				next_twinkle = UnityEngine.Random.Range(minT,maxT);
			}
		}
	}
}
