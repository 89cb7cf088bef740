// Replacement for the maker's preference framework (not the original): each preference is a
// [Serializable] field of a scene script with its key and default, read from and written to
// PlayerPrefs; a change of value calls its listeners. ScriptField* name such a field on a script.
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

[Serializable]
public class PlayerPreference
{
	public string key;
	public int defaultValue;
	Action changed;
	Action<int> observers;

	public int val
	{
		get { return PlayerPrefs.GetInt(key, defaultValue); }
		set
		{
			if (value == val) return;
			PlayerPrefs.SetInt(key, value);
			Saved();
			if (changed != null) changed();
			if (observers != null) observers(value);
		}
	}
	protected virtual void Saved() { }
	public int Get() { return val; }
	public void addOnChange(Action a) { changed += a; }
	public void addObserver(Action<int> a) { observers += a; }
}

/// <summary>An int preference written to the file at once (tickets and power-up counts).</summary>
[Serializable]
public class PlayerPreferenceTransaction : PlayerPreference
{
	protected override void Saved() { PlayerPrefs.Save(); }
}

[Serializable]
public class PlayerPreferenceBool
{
	public string key;
	public bool defaultValue;
	Action changed;
	public event Action<bool> onchange;

	public bool val
	{
		get { return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0; }
		set
		{
			if (value == val) return;
			PlayerPrefs.SetInt(key, value ? 1 : 0);
			if (changed != null) changed();
			if (onchange != null) onchange(value);
		}
	}
	public void addOnChange(Action a) { changed += a; }
}

[Serializable]
public class PlayerPreferenceFloat
{
	public string key;
	public float defaultValue;
	public float val { get { return PlayerPrefs.GetFloat(key, defaultValue); } set { PlayerPrefs.SetFloat(key, value); } }
}

[Serializable]
public class PlayerPreferenceDateTime
{
	public string key;
	public DateTime val
	{
		get
		{
			long ticks;
			return long.TryParse(PlayerPrefs.GetString(key, ""), NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks) ? new DateTime(ticks) : DateTime.MinValue;
		}
		set { PlayerPrefs.SetString(key, value.Ticks.ToString(CultureInfo.InvariantCulture)); }
	}
}

[Serializable]
public class PlayerPreferenceArrayBool
{
	public string key;
	public bool this[int i]
	{
		get { return PlayerPrefs.GetInt(key + "_" + i, 0) != 0; }
		set { PlayerPrefs.SetInt(key + "_" + i, value ? 1 : 0); }
	}
}

[Serializable]
public class PlayerPreferenceArrayInt
{
	public string key;
	public event Action<int, int> onchange;
	public int this[int i]
	{
		get { return PlayerPrefs.GetInt(key + "_" + i, 0); }
		set { PlayerPrefs.SetInt(key + "_" + i, value); if (onchange != null) onchange(i, value); }
	}
}

[Serializable]
public class PlayerPreferenceArray2DInt
{
	public string key;
	public event Action<int, int, int> onchange;
	public int this[int i, int j]
	{
		get { return PlayerPrefs.GetInt(key + "_" + i + "_" + j, 0); }
		set { PlayerPrefs.SetInt(key + "_" + i + "_" + j, value); if (onchange != null) onchange(i, j, value); }
	}
}

/// <summary>The preference held in the field named fieldName of the scene script.</summary>
[Serializable]
public class ScriptField<T>
{
	public MonoBehaviour script;
	public string fieldName;
	public T f
	{
		get { return (T)script.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(script); }
	}
}

[Serializable] public class ScriptFieldIntObservable : ScriptField<PlayerPreference> { }
[Serializable] public class ScriptFieldPlayerPreference : ScriptField<PlayerPreference> { }
[Serializable] public class ScriptFieldPlayerPreferenceBool : ScriptField<PlayerPreferenceBool> { }
[Serializable] public class ScriptFieldPlayerPreferenceTransaction : ScriptField<PlayerPreferenceTransaction> { }
[Serializable] public class ScriptFieldPlayerPreferenceDateTime : ScriptField<PlayerPreferenceDateTime> { }
[Serializable] public class ScriptFieldPlayerPreferenceArrayInt : ScriptField<PlayerPreferenceArrayInt> { }
[Serializable] public class ScriptFieldPlayerPreferenceArray2DInt : ScriptField<PlayerPreferenceArray2DInt> { }
