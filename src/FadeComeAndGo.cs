/*
 * Loops an Image's alpha along curve while enabled, one pass per 1/speed seconds, keeping its RGB.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeComeAndGo : MonoBehaviour {
	private Image _image;
	public AnimationCurve curve;
	public float speed;
	private bool _anim = false;
	private float _factor;
	
	private Image image{get{
		if(_image == null)
			_image = GetComponent<Image>();
		return _image;
	}}
	
	private void OnEnable(){
		_anim = true;
	}
	
	private void OnDisable(){
		_anim = false;
	}
	
	private void Update(){
		if(!_anim)return;
		
		_factor += Time.deltaTime*speed;
		
		float alpha = curve.Evaluate(_factor);
		
		image.color = new Color(image.color.r,image.color.g,image.color.b,alpha);
		
		// Wraps to 0; _factor is not reset on enable, so the loop resumes where it stopped.
		if(_factor >= 1f){
			_factor = 0f;
		}
	}
}
