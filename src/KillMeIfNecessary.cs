using UnityEngine;

public class KillMeIfNecessary : MonoBehaviour {
	public bool onIOS;
	public bool onAmazon;

	// Use this for initialization
	void Start () {
		// Hides the object at start on Amazon builds when onAmazon is set.
		if (onAmazon)
		{
			if (AndroidPlugin.Core.IsAmazon()) gameObject.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
