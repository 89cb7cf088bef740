/*
 * Each collider entering this trigger adds score through the active mode and increments the
 * counter that countCollision shows.
 */
using UnityEngine;

public class Exit : MonoBehaviour {
	public int score;

	int _count;
	int count
	{
		get
		{
			return _count;
		}
		set
		{
			_count = value;
			countCollision.text = _count.ToString ();
		}
	}
	public TextMesh countCollision;
	void OnTriggerEnter2D(Collider2D col){

		GameScript.Mode.AddOnScore (score, col.gameObject);

		count ++;
	}


}
