using UnityEngine;
using System.Collections;

namespace Malus
{
	/// <summary>
	/// A static block that takes the place of a bubble in the pile, blocking the groups around it,
	/// and goes after a while.
	/// </summary>
	public class Square : MonoBehaviour {
		public float life = 10f;

		IEnumerator Start(){
			Bubble[] bubbles = FindObjectsOfType<Bubble>();
			if (bubbles.Length > 0)
				transform.position = bubbles[Random.Range(0, bubbles.Length)].transform.position;
			SoundEventManager.I.Play(AudioCollection.I.sfx_square[0]);
			yield return new WaitForSeconds(life);
			SoundEventManager.I.Play(AudioCollection.I.sfx_square[AudioCollection.I.sfx_square.Length - 1]);
			Destroy(gameObject);
		}
	}
}
