using UnityEngine;

/// <summary>
/// Found lazily in the scene on first use; every effect assumes one FXManager and an active object
/// named FXHolder exist.
/// </summary>
public class FXManager : MonoBehaviour {
	private static FXManager _I;
	
	private static FXManager I{get{
		if(_I == null){
			_I = FindObjectOfType<FXManager>();
		}
		
		return _I;
	}}
	
	public GameObject sfx_disappearance;
	public GameObject sfx_most_color;
	public GameObject sfx_Heal;
	public GameObject sfx_color_bomb;
	public Color[] colors;
	
	private static Transform _fx;
	private static Transform fx{get{
		if (_fx == null) {
			// GameObject.Find only finds active objects; the result is cached after the first
			// lookup.
			_fx = GameObject.Find("FXHolder").transform;
		}
		return _fx;
	}}
	
	public static void Disappearance(Transform wp){
		GameObject _dis = (GameObject)Instantiate(I.sfx_disappearance);
		_dis.transform.SetParent(fx);
		// SetParent keeps the world transform, so local scale is reset to one afterwards to take
		// on the holder's scale.
		_dis.transform.localScale = Vector3.one;
		
		Vector3 _pos = wp.position;
		_dis.transform.position = _pos;
		
		// Only the root object's layer changes; child objects keep their own.
		_dis.layer = LayerMask.NameToLayer("Particles");
	}
	
	public static void MostColor(Enums.eBBColor _c){
		GameObject _dis = (GameObject)Instantiate(I.sfx_most_color);
		_dis.transform.SetParent(fx);
		_dis.transform.localScale = Vector3.one;
		
		// Placed at a fixed spot 120 units above the holder's origin, not at any bubble.
		_dis.transform.localPosition = new Vector3(0f,120f,0f);
		_dis.layer = LayerMask.NameToLayer("Particles");
		
		ParticleSystem[] c = _dis.GetComponentsInChildren<ParticleSystem>();
		
		foreach(ParticleSystem _ds in c){
			// Indexed by the enum value, so colors needs an entry for every eBBColor passed in.
			_ds.startColor = I.colors[(int)_c];
		}
	}
	
	public static void ColorBomb(Transform wp){
		GameObject _dis = (GameObject)Instantiate(I.sfx_color_bomb);
		_dis.transform.SetParent(fx);
		_dis.transform.localScale = Vector3.one;
		
		Vector3 _pos = wp.position;
		_dis.transform.position = _pos;
		
		_dis.layer = LayerMask.NameToLayer("Particles");
	}
	
	public static void Healing(Transform wp){
		GameObject _dis = (GameObject)Instantiate(I.sfx_Heal);
		// Parented to the target itself, so the effect follows it and is destroyed with it.
		_dis.transform.SetParent(wp);
		
		_dis.transform.localScale = Vector3.one;
		
		Vector3 _pos = wp.position;
		_dis.transform.position = _pos;
		
		_dis.layer = LayerMask.NameToLayer("Particles");
	}
}
