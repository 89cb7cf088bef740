/*
 * MoveTo starts a one-second linear slide of the anchored x from its current value to the target;
 * Update also forces anchored y to 0, and Lerp's clamping lands exactly on the target.
 */
using UnityEngine;

public class LerpCurtain : MonoBehaviour {

	RectTransform	_rt;
	
	float	_from;
	float	_to;
	float	_factor;
	bool	_anim;
	
	RectTransform rt {
		get {
			if (_rt == null) _rt = GetComponent<RectTransform>();
			return _rt;
		}
	}
	
	public void MoveTo(float x)
	{
		_from = rt.anchoredPosition.x;
		_to = x;
		_factor = 0;
		_anim = true;
	}
	
	void Update()
	{
		if (!_anim) return;
		
		_factor += Time.deltaTime;
		float x = Mathf.Lerp(_from, _to, _factor);
		rt.anchoredPosition = new Vector2(x, 0);
		if (_factor >= 1)
			_anim = false;
	}
}
