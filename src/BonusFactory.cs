using UnityEngine;

/// <summary>
/// Makes bonuses, maluses and squares from their prefabs under the game holder.
/// </summary>
public class BonusFactory : MonoBehaviour {
	public AbstractBonusMalus[] prefabs;

	private static BonusFactory _I;
	private static Transform _holder;

	private static BonusFactory I {
		get {
			if (_I == null) _I = FindObjectOfType<BonusFactory>();
			return _I;
		}
	}

	private static Transform holder {
		get {
			if (_holder == null) _holder = GameObject.Find("Spawners").transform;
			return _holder;
		}
	}

	public static void Create(Enums.eBonus bonus)
	{
		foreach (AbstractBonusMalus p in I.prefabs)
		{
			if (p.type != bonus) continue;
			AbstractBonusMalus bm = Instantiate(p);
			bm.transform.SetParent(holder, false);
			bm.WakeMeUp();
			return;
		}
	}

	public static void CreateSquare()
	{
		GameObject sq = Instantiate(Globals.I.SquarePrefab);
		sq.transform.SetParent(holder, false);
	}

	/// <summary>
	/// Forgets the factory and the holder that the last game used; the next Create finds them again.
	/// </summary>
	public static void StaticClean()
	{
		_I = null;
		_holder = null;
	}
}
