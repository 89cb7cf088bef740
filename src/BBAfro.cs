/*
 * Afro bonus: when woken it lands at a random spot with a random colour from the current mode, and
 * the first click starts an Update-driven growth of the afro sprite. When growth ends, ApplyGrowth
 * restores music volume, recolours every live bubble under the spawner root touching the second
 * collider, then deletes itself.
 */
using UnityEngine;

public class BBAfro : AbstractBonusMalus {
	
	public Sprite[] bubbleSprite;
	public Sprite[] afroSprite;
	
	[SerializeField]
	private SpriteRenderer sp_Bubble;
	[SerializeField]
	private SpriteRenderer sp_afro;
	[SerializeField]
	private AnimationCurve curveGrow;
	[SerializeField]
	private float _speed;
	
	private float _factorGrow;
	private bool _isGrowing = false;
	private Spawner<Bubble> _bubbles;
	
	private Enums.eBBColor color{get{
			return _color;
		}set{
			_color = value;
			// Both sprite arrays are indexed by the colour's enum value, so each needs an entry
			// per colour.
			sp_Bubble.sprite = bubbleSprite[(int)_color];
			sp_afro.sprite = afroSprite[(int)_color];
		}}
	
	private Enums.eBBColor _color;
	
	public override void WakeMeUp(){
		base.WakeMeUp();
		
		float _y = -350f;
		var worldPos = Camera.main.ViewportToWorldPoint(new Vector3(1f, 1f, Camera.main.nearClipPlane));
		//converting world position to game holder local position
		worldPos = transform.parent.InverseTransformPoint(worldPos);
		_y = worldPos.y;
		transform.localPosition = new Vector2(Random.Range(-205f,205f),Random.Range(-330f,260f));
		
		rigidBody.WakeUp();
		
		color = GameScript.Mode.available_color[Random.Range(0,GameScript.Mode.available_color.Count)];
		
		transform.localScale = new Vector2(50f,50f);
		StartCoroutine(ScaleUp());
	}
	
	public override int ClickMe(Spawner<Bubble> bubbles){
		// Clicks during growth are ignored; the spawner is kept for ApplyGrowth.
		if(_isGrowing)return 0;
		
		SoundEventManager.I.Play(AudioCollection.I.bonus_afro);
		AudioCollection.FadeVolumeIG(0.25f);
		
		_isGrowing = true;
		_factorGrow = 0f;
		_bubbles = bubbles;
		return 0;
	}
	
	private void Update(){
		if(!_isGrowing)return;
		
		_factorGrow += Time.deltaTime*_speed;
		
		float _s = curveGrow.Evaluate(_factorGrow)*0.7f;
		// Scale is 0.56 plus 0.7 times the curve, e.g. a curve value of 1 gives 1.26.
		sp_afro.transform.localScale = new Vector3(0.56f+_s,0.56f+_s,0.56f+_s);
		
		if(_factorGrow > 1f){
			_isGrowing = false;
			ApplyGrowth();
		}
	}
	
	private void ApplyGrowth(){
		AudioCollection.FadeVolumeIG(1f);
		Collider2D[] c2d = GetComponentsInChildren<Collider2D>();
		Bubble[] bubbles = _bubbles.Root.GetComponentsInChildren<Bubble>();
		foreach(Bubble b in bubbles){
			// Index 1 is the second Collider2D in GetComponentsInChildren order for this
			// hierarchy.
			if(b.CollideWith(c2d[1]) && !b.dead){
				b.bbColor = color;
			}
		}
		DeleteMe();
	}
}
