using UnityEngine;

public class Exit : MonoBehaviour {
	public int score;

	int _c;
	int count
	{
		get
		{
			return _c;
		}
		set
		{
			_c = value;
			countCollision.text = _c.ToString ();
		}
	}
	public TextMesh countCollision;
	/// <summary>
	/// Each trigger entry scores and counts; the same collider entering again counts again.
	/// </summary>
	void OnTriggerEnter2D(Collider2D col){

		GameScript.Mode.AddOnScore (score, col.gameObject);

		count ++;
	}


}
