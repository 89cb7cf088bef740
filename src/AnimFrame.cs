/*
 * Flip-book on a UI Image: every rate seconds of enabled time it shows the next sprite in frames,
 * pausing while GameScript.Playing is false unless ignoreIG is set.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class AnimFrame : MonoBehaviour {
	public Sprite[] frames;
	public float rate;
	public bool ignoreIG = false;
	
	private bool _anim = false;
	
	private int c = 0;
	
	private Image _image;
	
	private float _factor;
	
	private Image image{get{
		if(_image == null){
			_image = GetComponent<Image>();
		}
		return _image;
	}}
	
	private void Update(){
		if(!_anim || (!GameScript.Playing && !ignoreIG))return;
		
		_factor += Time.deltaTime;
		if(_factor > rate){
			c ++;
			image.sprite = frames[c%frames.Length];
			_factor = 0f;
		}
	}
	
	private void OnEnable(){
		_anim = true;
	}

	private void OnDisable(){
		_anim = false;
	}
}
