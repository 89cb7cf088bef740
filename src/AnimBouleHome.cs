/*
 * Drops a ball on a cord into view and pulls it back out, both driven by one curve in Update.
 * PlayDown snaps the ball and cord to their "from" values and plays the curve forward. PlayUp
 * plays it backward and deactivates panel at the end. The ball's scale follows a separate
 * _factorSpeed.
 */
using UnityEngine;

public class AnimBouleHome : MonoBehaviour {
	
	public RectTransform cord;
	public RectTransform boule;
	
	public AnimationCurve curve;
	
	public GameObject panel;
	
	private Vector3 _small = new Vector3(0.01f,0.01f,0.01f);
	private bool _anim = false;
	
	private bool _down = false;
	
	private float _factor;
	
	public float _fromCord;
	public float _toCord;
	
	public float _fromYCord;
	public float _toYCord;
	
	public float _fromBoule;
	public float _toBoule;
	
	private float _factorSpeed;
	
	public void PlayDown(){
		
		boule.anchoredPosition = new Vector2(0f,_fromBoule);
		boule.localScale = _small;
		cord.sizeDelta = new Vector2(cord.sizeDelta.x,_fromCord);
		cord.anchoredPosition = new Vector2(cord.anchoredPosition.x,_fromYCord);
		
		_anim = true;
		_factor = 0f;
		_down = true;
		
		_factorSpeed = 0f;
	}
	
	public void PlayUp(){
		_anim = true;
		_factor = 0f;
		_factorSpeed = 1f;
		_down = false;
	}
	
	public void Update(){
		if(!_anim)return;
		
		// At two per second, each direction takes half a second.
		_factor += Time.deltaTime*2f;
		
		float bouleSpan;
		float cordSpan;
		float cordYSpan;
		
		float bouleY;
		float cordHeight;
		float cordY;
		
		if(_down){
			bouleSpan = _toBoule-_fromBoule;
			bouleY = _fromBoule + bouleSpan * curve.Evaluate(_factor);
			
			cordSpan = _toCord-_fromCord;
			cordHeight = _fromCord + cordSpan * curve.Evaluate(_factor);
			
			cordYSpan = _toYCord-_fromYCord;
			cordY = _fromYCord + cordYSpan * curve.Evaluate(_factor);
			
			// The ball reaches full size after 0.2 s; Lerp clamps larger factors.
			_factorSpeed += Time.deltaTime*5f;
		}else{
			
			bouleSpan = _toBoule-_fromBoule;
			bouleY = _fromBoule + bouleSpan * curve.Evaluate(1f-_factor);
			
			cordSpan = _toCord-_fromCord;
			cordHeight = _fromCord + cordSpan * curve.Evaluate(1f-_factor);
			
			cordYSpan = _toYCord-_fromYCord;
			cordY = _fromYCord + cordYSpan * curve.Evaluate(1f-_factor);
			
			// Shrinking starts at 0.8, and the remaining 0.1 s lowers _factorSpeed from 1 by about
			// 0.5, so the ball is near half size when the panel is hidden.
			if(_factor >= 0.8f){
				_factorSpeed -= Time.deltaTime*5f;
			}
		}
		
		boule.localScale = Vector3.Lerp(_small,Vector3.one,_factorSpeed);
		
		boule.anchoredPosition = new Vector2(0f,bouleY);
		cord.sizeDelta = new Vector2(73.2f,cordHeight);
		cord.anchoredPosition = new Vector2(0f,cordY);
		
		if(_factor >= 1f){
			_anim = false;
			if(!_down){
				panel.SetActive(false);
			}
		}
	}
}
