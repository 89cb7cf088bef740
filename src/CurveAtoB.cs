/*
 * Flies a UI element in three timed phases: from its anchored position to the point given to
 * StartLife, a short pause, then to a random point near the bottom. After that it calls
 * GameScript.AddTimer and destroys itself. Update reads the controlPoints and start that StartLife
 * fills. The Bezier helpers evaluate a cubic curve over the same four points.
 */
using UnityEngine;

public class CurveAtoB : MonoBehaviour {
	public AnimationCurve _c;
	public AnimationCurve _c1;
	private bool curving = false;
	private bool paused = false;
	private float _factor;
	
	public Vector2[] controlPoints;
	
	private float startingT;
	
	private float departure;
	
	private float step;
	
	private Vector2 start;
	
	private RectTransform _rt;
	private RectTransform rt{get{
		if (_rt == null) {
			_rt = GetComponent<RectTransform>();
		}
		
		return _rt;
	}}
	
	public void StartLife(Vector3 _s){
		controlPoints = new Vector2[4];
		start = rt.anchoredPosition;
		controlPoints[0] = _s;
		controlPoints[3] = GetRandomEndPoint();
		controlPoints[1] = _s;
		controlPoints[2] = controlPoints[3];
		curving = false;
		// Both bounds are 4.5, so the pause lasts 1/4.5, about 0.22 s.
		departure = UnityEngine.Random.Range(4.5f,4.5f);
		startingT = 0f;
		_factor = 0f;
	}
	
	private void Update(){
		if(!curving){
			// A rate of 4 gives a 0.25 s approach, eased by _c.
			_factor += Time.deltaTime*4f;
			rt.anchoredPosition = Vector2.Lerp(start,controlPoints[0],_c.Evaluate(_factor));
			if(_factor >= 1f){
				_factor = 0f;
				paused = true;
				curving = true;
			}
			return;
		}
		
		if(paused){
			_factor += Time.deltaTime*(departure);
			if(_factor >= 1f)paused = false;
			return;
		}
		
		// At 1.5 per second, the final flight takes about 0.67 s along _c1.
		startingT += Time.deltaTime*(1.5f);
		rt.anchoredPosition = Vector2.Lerp(controlPoints[0],controlPoints[3],_c1.Evaluate(startingT));
		
		if(startingT >= 1f){
			GameScript.AddTimer();
			Destroy(gameObject);
		}
	}
	
	private Vector2 GetRandomPoint(Vector2 v,float y){
		return new Vector2(UnityEngine.Random.Range(v.x-100f,v.x+100f),UnityEngine.Random.Range(Mathf.Min(y,UnityEngine.Random.Range(v.y-150f,v.y+150f)),Mathf.Max(y,UnityEngine.Random.Range(v.y-150f,v.y+150f))));
	}
	
	private Vector2 GetRandomEndPoint(){
		// End point: x from -180 to -40, y from -590 to -580.
		return new Vector2(UnityEngine.Random.Range(-180f,-40f),UnityEngine.Random.Range(-590f,-580f));
	}
	
	private Vector2 GetPoint(float t){
		Mathf.Clamp01(t);
		float oneMinusT = 1f-t;
		float oneMinusTSquared = oneMinusT*oneMinusT;
		float oneMinusTCubed = oneMinusTSquared *oneMinusT;
		// Cubic Bezier: (1-t)^3 P0 + 3(1-t)^2 t P1 + 3(1-t) t^2 P2 + t^3 P3; StartLife sets P1 =
		// P0 and P2 = P3.
		return oneMinusTCubed * controlPoints[0] + 3f * oneMinusTSquared * t *controlPoints[1] + 3*oneMinusT*t*t*controlPoints[2] + t*t*t*controlPoints[3];
	}
	
	private Vector2 GetFirstDerivative(float t){
		Mathf.Clamp01(t);
		float oneMinusT = 1f-t;
		Vector2 from =transform.localPosition; 
		return 3f*oneMinusT*oneMinusT * (controlPoints[1] - controlPoints[0]) + 6f*oneMinusT * t * (controlPoints[2]-controlPoints[1])+
			3f * t * t * (controlPoints[3]-controlPoints[2])-from;
	}
	
	private float BezierLength(){
		Vector2 P = GetPoint(0f);
		Vector2 previous = GetPoint(0f);
		float length = 0f;

		// Sums chord lengths between ten samples at t = 0, 0.1, ..., 0.9.
		for (int i=0;i<10;i++){
			// tally up the length of the curve from
			// the distances between the pieces that make it up.
			float dt = (float)i/10;
			P = GetPoint(dt);
			if (i>0) {
				float xd = P.x-previous.x;
				float yd = P.y-previous.y;
				length+=Mathf.Sqrt((xd*xd) + (yd*yd));
			}
			previous = P;
		}

		return length;
	}
	
	private Vector2 GetVelocity(float t){
		return GetFirstDerivative(t);
	}
}
