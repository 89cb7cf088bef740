/*
 * Scene singleton with two roles: it looks up named sLedPattern entries and copies their textures
 * and scroll settings into two materials, and it animates two mask RectTransforms with coroutines.
 * MoveLed sweeps the masks' top edges downward, and AlphaLed fades the masks' black alpha along
 * alphaCurve. The shared routine field allows one animation at a time: the Play methods return
 * while it is set, and the Stop methods or the coroutine's own end clear it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PatternManager : MonoBehaviour {
	
	[Serializable]
	public class sLedPattern
	{
		public string name;
		public Texture2D text;
		public Texture2D text2;
		public float Speed_U;
		public float Speed_V;
		public float Time_U = 1;
		public float Time_V = 1;
		public float timer = .01f;
		
		int last_x;
		int last_y;

		bool full_displayed = false;
		

		
		/// <summary>
		/// Only m1 receives the scroll speeds and time factors; m2 only gets the second texture.
		/// </summary>
		public void SetMaterial(Material m1, Material m2)
		{
			m1.SetTexture("_SndTex", text);
			m1.SetFloat("_SpeedU", Speed_U);
			m1.SetFloat("_SpeedV", Speed_V);
			m1.SetFloat("_TimeFactorU", Time_U);
			m1.SetFloat("_TimeFactorV", Time_V);
			m2.SetTexture("_SndTex", text2);
		}
	}
		
	//static
	private static PatternManager _I;
	
	public static PatternManager I {
		get {
			if (_I == null) _I = FindObjectOfType<PatternManager>();
			return _I;
		}
	}
	
	[SerializeField]
	private sLedPattern[] patterns;
	
	private Dictionary<string, sLedPattern> _dict;
	/// <summary>
	/// Built on first use from the serialized array; a repeated name makes Dictionary.Add throw,
	/// and looking up an unknown name throws KeyNotFoundException.
	/// </summary>
	private Dictionary<string, sLedPattern> dict {
		get
		{
			if (_dict == null)
			{
				_dict = new Dictionary<string, sLedPattern>();
				foreach (sLedPattern p in patterns) {
					dict.Add(p.name, p);
				}
			}
			return _dict;
		}
	}
	
	
	/// <summary>
	/// The entry's timer becomes the MoveLed sweep duration in seconds; with the default 0.01 at 60
	/// fps the factor passes 1 within a single frame.
	/// </summary>
	public static void Play(string s, Material m1, Material m2)
	{
		I[s].SetMaterial(m1, m2);
		I._sweepTime = I[s].timer;
	}	
	
	private sLedPattern this[string s] {
		get {
			return dict[s];
		}
	}
	
	public RectTransform rt_mask1;
	public RectTransform rt_mask2;
	
	IEnumerator routine;
	
	private float _sweepTime;
	
	public void PlayPachinko()
	{
		// StopSpeaker stops whichever routine is running, not only AlphaLed, so this always
		// restarts the sweep from offset 0 with black masks.
		StopSpeaker();
		if (PatternManager.I.routine != null) return;
		PatternManager.I.rt_mask1.gameObject.SetActive(true);
		PatternManager.I.rt_mask2.gameObject.SetActive(true);
		PatternManager.I.rt_mask1.gameObject.GetComponent<UnityEngine.UI.Image>().color = Color.black;
		PatternManager.I.rt_mask2.gameObject.GetComponent<UnityEngine.UI.Image>().color = Color.black;
		PatternManager.I.routine = PatternManager.I.MoveLed();
		PatternManager.I.StartCoroutine(PatternManager.I.routine);
	}
	
	/// <summary>
	/// Unlike StopSpeaker, this only hides the masks and leaves their colour and offsets as the
	/// sweep left them.
	/// </summary>
	public static void StopPachinko()
	{
		if (PatternManager.I.routine == null) return;
		PatternManager.I.rt_mask1.gameObject.SetActive(false);
		PatternManager.I.rt_mask2.gameObject.SetActive(false);
		PatternManager.I.StopCoroutine(PatternManager.I.routine);
		PatternManager.I.routine = null;		
	}
	
	public static void PlayDisco()
	{
		if (PatternManager.I.routine != null) return;
		PatternManager.I.rt_mask1.gameObject.SetActive(true);
		PatternManager.I.rt_mask2.gameObject.SetActive(true);
		PatternManager.I.routine = PatternManager.I.MoveLed();
		PatternManager.I.StartCoroutine(PatternManager.I.routine);
	}
	
	public static void PlaySpeaker()
	{
		if (PatternManager.I.routine != null) return;
		PatternManager.I.rt_mask1.gameObject.SetActive(true);
		PatternManager.I.rt_mask2.gameObject.SetActive(true);
		// The offsets are reset first so the fade starts with the masks' top edges at 0.
		PatternManager.I.rt_mask1.offsetMax = new Vector2(PatternManager.I.rt_mask1.offsetMax.x, 0);
		PatternManager.I.rt_mask2.offsetMax = new Vector2(PatternManager.I.rt_mask2.offsetMax.x, 0);
		PatternManager.I.routine = PatternManager.I.AlphaLed();
		PatternManager.I.StartCoroutine(PatternManager.I.routine);
	}
	
	
	public static void StopSpeaker()
	{
		if (PatternManager.I.routine == null) return;
		PatternManager.I.rt_mask1.gameObject.SetActive(false);
		PatternManager.I.rt_mask2.gameObject.SetActive(false);
		PatternManager.I.rt_mask1.gameObject.GetComponent<UnityEngine.UI.Image>().color = Color.black;
		PatternManager.I.rt_mask2.gameObject.GetComponent<UnityEngine.UI.Image>().color = Color.black;
		PatternManager.I.rt_mask1.offsetMax = new Vector2(PatternManager.I.rt_mask1.offsetMax.x, 0);
		PatternManager.I.rt_mask2.offsetMax = new Vector2(PatternManager.I.rt_mask2.offsetMax.x, 0);
		PatternManager.I.StopCoroutine(PatternManager.I.routine);
		PatternManager.I.routine = null;	
	}
	
	public AnimationCurve	alphaCurve;
	
	private IEnumerator MoveLed()
	{
		float _factor = 0f;
		while (_factor < 1)
		{
			// Re-enables the masks each frame if something else hid them while the sweep is
			// running.
			if (!PatternManager.I.rt_mask1.gameObject.activeSelf || !PatternManager.I.rt_mask2.gameObject.activeSelf)
			{
				PatternManager.I.rt_mask1.gameObject.SetActive(true);
				PatternManager.I.rt_mask2.gameObject.SetActive(true);
			}

			// In Arcade mode the sweep pauses while GameScript.Playing is false; in other modes it
			// always advances.
			if (GameScript.Mode.GetType().Equals(typeof(Arcade))) {
				if (GameScript.Playing) _factor += Time.deltaTime / _sweepTime;
			} else _factor += Time.deltaTime / _sweepTime;
			
			// Pulls the top edge down by up to 1280 units: with _sweepTime 2, after 1 s the top
			// offset is -640.
			float x = 1280 * _factor;
			rt_mask1.offsetMax = new Vector2(rt_mask1.offsetMax.x, -x);
			rt_mask2.offsetMax = new Vector2(rt_mask2.offsetMax.x, -x);
			
			yield return new WaitForEndOfFrame();
		}
		// Hides and resets the masks and clears routine so a later Play call can start again.
		rt_mask1.gameObject.SetActive(false);
		rt_mask2.gameObject.SetActive(false);
		rt_mask1.offsetMax = new Vector2(rt_mask1.offsetMax.x, 0);
		rt_mask2.offsetMax = new Vector2(rt_mask2.offsetMax.x, 0);
		StopCoroutine(routine);
		routine = null;
	}
	
	private IEnumerator AlphaLed()
	{
		float _factor = 0f;
		UnityEngine.UI.Image i1 = rt_mask1.GetComponent<UnityEngine.UI.Image>();
		UnityEngine.UI.Image i2 = rt_mask2.GetComponent<UnityEngine.UI.Image>();
		while (_factor < 1)
		{
			// Runs for four seconds; the mask colour stays black and only its alpha follows
			// alphaCurve over factor 0 to 1.
			_factor += Time.deltaTime / 4;
			i1.color = new Color(0, 0, 0, alphaCurve.Evaluate(_factor));
			i2.color = new Color(0, 0, 0, alphaCurve.Evaluate(_factor));
			
			yield return new WaitForEndOfFrame();
		}
		rt_mask1.gameObject.SetActive(false);
		rt_mask2.gameObject.SetActive(false);
		StopCoroutine(routine);
		routine = null;
	}	
}
