/*
 * Each time the object is enabled, sets its Text to the translated res label, a space, and the
 * preference's current value.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetPreference : MonoBehaviour {
	private Text _t;
	public ScriptFieldPlayerPreference preference;
	public string res;
	
	private Text t {
		get {
			if (_t == null) _t = GetComponent<Text>();
			return _t;
		}
	}
	
	void OnEnable()
	{
		t.text = TextManager.translate[res] + " " + preference.f.val;
	}
}
