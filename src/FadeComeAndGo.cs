using UnityEngine;
using UnityEngine.UI;

public class FadeComeAndGo : MonoBehaviour {
	private Image _i;
	public AnimationCurve curve;
	public float speed;
	private bool _anim = false;
	private float _factor;
	
	private Image I{get{
		if(_i == null)
			_i = GetComponent<Image>();
		return _i;
	}}
	
	private void OnEnable(){
		_anim = true;
	}
	
	private void OnDisable(){
		_anim = false;
	}
	
	/// <summary>
	/// Loops: alpha follows the curve over 1/speed seconds, then wraps to 0. RGB stays unchanged.
	/// </summary>
	private void Update(){
		if(!_anim)return;
		
		_factor += Time.deltaTime*speed;
		
		float alpha = curve.Evaluate(_factor);
		
		I.color = new Color(I.color.r,I.color.g,I.color.b,alpha);
		
		// Disabling keeps _factor, so re-enabling resumes mid-cycle.
		if(_factor >= 1f){
			_factor = 0f;
		}
	}
}
