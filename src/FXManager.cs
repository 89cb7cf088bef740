/*
 * Static spawners for particle effects: each instantiates a prefab from the scene's FXManager,
 * found lazily, and parents it under the object named FXHolder, or under the target for Healing.
 * Each resets the scale to one and sets the root's layer to Particles.
 */
using UnityEngine;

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
			// Looked up by name once and cached in a static.
			_fx = GameObject.Find("FXHolder").transform;
		}
		return _fx;
	}}
	
	public static void Disappearance(Transform wp){
		GameObject effect = Instantiate(I.sfx_disappearance);
		effect.transform.SetParent(fx);
		effect.transform.localScale = Vector3.one;
		
		effect.transform.position = wp.position;
		
		effect.layer = LayerMask.NameToLayer("Particles");
	}
	
	public static void MostColor(Enums.eBBColor color){
		GameObject effect = Instantiate(I.sfx_most_color);
		effect.transform.SetParent(fx);
		effect.transform.localScale = Vector3.one;
		
		effect.transform.localPosition = new Vector3(0f,120f,0f);
		effect.layer = LayerMask.NameToLayer("Particles");
		
		ParticleSystem[] particles = effect.GetComponentsInChildren<ParticleSystem>();
		
		foreach(ParticleSystem particle in particles){
			// Every child particle system takes its start colour from colors at the colour's enum
			// index.
			particle.startColor = I.colors[(int)color];
		}
	}
	
	public static void ColorBomb(Transform wp){
		GameObject effect = Instantiate(I.sfx_color_bomb);
		effect.transform.SetParent(fx);
		effect.transform.localScale = Vector3.one;
		
		effect.transform.position = wp.position;
		
		effect.layer = LayerMask.NameToLayer("Particles");
	}
	
	public static void Healing(Transform wp){
		GameObject effect = Instantiate(I.sfx_Heal);
		// Parented to the target itself, so the heal effect moves with it.
		effect.transform.SetParent(wp);
		
		effect.transform.localScale = Vector3.one;
		
		effect.transform.position = wp.position;
		
		effect.layer = LayerMask.NameToLayer("Particles");
	}
}
