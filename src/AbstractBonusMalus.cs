/*
 * Base behaviour for bonus and malus pickups: subclasses override WakeMeUp, ClickMe and UpdateMe,
 * and reuse Drop, ScaleUp and DeleteMe for placement, a pop-in pulse and teardown through a lazily
 * fetched Rigidbody2D.
 */
using UnityEngine;
using System.Collections;

public class AbstractBonusMalus : MonoBehaviour {
	private Rigidbody2D _rigidBody;
	protected Rigidbody2D rigidBody {get {
			// The this != null test uses Unity's destroyed-object equality, so after destruction
			// the getter returns null, which makes DeleteMe return early.
			if(_rigidBody == null && this != null){
				_rigidBody = GetComponent<Rigidbody2D>();
			}
			return _rigidBody;
		}}
	
	public Enums.eBonus type;
	public AnimationCurve bump;
	
	public virtual void WakeMeUp(){
		float _y = -350f;
		var worldPos = Camera.main.ViewportToWorldPoint(new Vector3(1f, 1f, Camera.main.nearClipPlane));
		//converting world position to game holder local position
		worldPos = transform.parent.InverseTransformPoint(worldPos);
		_y = worldPos.y;
	}
	
	protected IEnumerator ScaleUp(){
		float _factor = 0f;
		Vector3 startScale = transform.localScale;
		// _factor grows by three per second, so the pulse lasts about a third of a second; the
		// scale is restored afterwards because the last sample is taken past 1.
		while(_factor < 1f){
			_factor += Time.deltaTime*3f;
			transform.localScale = startScale*bump.Evaluate(_factor);
			yield return new WaitForEndOfFrame();
		}
		transform.localScale = startScale;
	}
	
	/// <summary>
	/// Drops it at a random point of the play area, at its base scale, and pulses it in.
	/// </summary>
	protected void Drop(){
		transform.localPosition = new Vector2(Random.Range(-205f,205f),Random.Range(-330f,260f));
		transform.localScale = new Vector2(50f,50f);
		rigidBody.WakeUp();
		StartCoroutine(ScaleUp());
	}
	
	public virtual void DeleteMe(){
		if(rigidBody == null)return;
		
		rigidBody.Sleep();
		DestroyImmediate(gameObject);
	}
	
	public virtual void ClickMe(){}
	
	public virtual int ClickMe(Spawner<Bubble> bubbles){return 0;}
	
	public virtual bool UpdateMe(){ return false; }
}
