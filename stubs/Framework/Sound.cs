// Replacement for the maker's sound framework (not the original): no audio is played; the manager
// keeps, per clip, whether it is playing (a loop until stopped, a one-shot for its length) and its
// volume multiplier.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RefAudioClip
{
	public string name;
	public float length = 0.5f;
}

public class SoundEventManager : MonoBehaviour
{
	static SoundEventManager _I;
	public static SoundEventManager I
	{
		get
		{
			if (_I == null) _I = FindObjectOfType<SoundEventManager>();
			return _I;
		}
	}

	public class ClipConfig
	{
		public bool loop;
		public float playingUntil;
		public float globalMulVolume = 1f;
		public bool isPlaying { get { return loop || Time.time < playingUntil; } }
	}

	readonly Dictionary<RefAudioClip, ClipConfig> configs = new Dictionary<RefAudioClip, ClipConfig>();

	public ClipConfig findcfg(RefAudioClip clip)
	{
		ClipConfig c;
		if (!configs.TryGetValue(clip, out c)) configs[clip] = c = new ClipConfig();
		return c;
	}

	public void Play(RefAudioClip clip, float delay = 0f)
	{
		var c = findcfg(clip);
		c.playingUntil = Mathf.Max(c.playingUntil, Time.time + delay + clip.length);
	}

	public void PlayMulti(RefAudioClip clip, float delay = 0f) { Play(clip, delay); }

	public void PlayLoop(RefAudioClip clip, float delay) { findcfg(clip).loop = true; }

	public void StopLoopNow(RefAudioClip clip)
	{
		var c = findcfg(clip);
		c.loop = false;
		c.playingUntil = 0f;
	}
}
