/*
 * Scene-wide holder of RefAudioClip references, found lazily as a singleton, that wraps
 * SoundEventManager for the menu, game and disco music loops and for bubble sounds. The start and
 * stop helpers check each clip config's isPlaying flag so a loop is not started twice or stopped
 * when idle. Game music volume goes through one tracked fade coroutine whose targets are fractions
 * of the volume read at Start.
 */
using UnityEngine;
using System.Collections;

public class AudioCollection : MonoBehaviour {
	private static AudioCollection _I;
	public static AudioCollection I{
		get{
			if(_I == null){
				_I = FindObjectOfType<AudioCollection>();
			}
			return _I;
		}
	}
	
	// Bonus Malus
	public RefAudioClip trophy;
	public RefAudioClip bonus_timer;
	public RefAudioClip bonus_mostcolor;
	public RefAudioClip bonus_zap;
	public RefAudioClip bonus_afro;
	public RefAudioClip malus_ice;
	public RefAudioClip malus_bomb;
	public RefAudioClip malus_bomb_tick;
	public RefAudioClip malus_baffle;
	
	// Bubble
	public RefAudioClip bubble_iced;
	public RefAudioClip[] bubble_explosion;
	public RefAudioClip bubble_death;
	public RefAudioClip bubble_cure;
	public RefAudioClip bubble_inflating;
	public RefAudioClip bubble_multiplicating;
	public RefAudioClip bubble_removeglasses;
	public RefAudioClip bubble_collide;
	
	// Musics
	public RefAudioClip music_menu;
	public RefAudioClip music_game;
	public RefAudioClip music_discotime;
	public RefAudioClip jingle_game_end;
	public RefAudioClip jingle_victory;
	
	// Sfx
	public RefAudioClip sfx_menu_clic;
	public RefAudioClip sfx_menu_back;
	public RefAudioClip sfx_menu_bonus;
	public RefAudioClip sfx_menu_blocked;
	public RefAudioClip[] sfx_pachinko;
	public RefAudioClip[] sfx_square;
	
	private float maxVolumeMusic;
	private IEnumerator fadeRoutine;
	private int id_bubble = 0;
	
	private void Start(){
		// Game-music volume at startup; StartMusicGame restores it and fade targets are fractions
		// of it.
		maxVolumeMusic = SoundEventManager.I.findcfg(music_game).globalMulVolume;
		fadeRoutine = null;
	}
	
	public void StartMusicMenu(){
		if(!SoundEventManager.I.findcfg(I.music_menu).isPlaying)
			SoundEventManager.I.PlayLoop(I.music_menu,0f);
	}
	
	public void StopMusicMenu(){
		if(SoundEventManager.I.findcfg(I.music_menu).isPlaying)
			SoundEventManager.I.StopLoopNow(I.music_menu);
	}
	
	public static void StartMusicGame(){
		if(!SoundEventManager.I.findcfg(I.music_game).isPlaying)
			SoundEventManager.I.PlayLoop(I.music_game,0f);
		
		SoundEventManager.I.findcfg(I.music_game).globalMulVolume = I.maxVolumeMusic;
	}
	
	public static void StopMusicGame(){
		if(SoundEventManager.I.findcfg(I.music_game).isPlaying)
			SoundEventManager.I.StopLoopNow(I.music_game);
	}
	
	public static void StartMusicDisco(float delay = 0f){
		if(!SoundEventManager.I.findcfg(I.music_discotime).isPlaying)
			SoundEventManager.I.PlayLoop(I.music_discotime,delay);
	}
	
	public static void StopMusicDisco(){
		if(SoundEventManager.I.findcfg(I.music_discotime).isPlaying)
			SoundEventManager.I.StopLoopNow(I.music_discotime);
	}
	
	public static void VolumeIG(float v){
		// Caps game-music volume at the player's music setting, e.g. setting 0.6 with v 0.8 gives
		// 0.6.
		SoundEventManager.I.findcfg(I.music_game).globalMulVolume = Mathf.Min(Globals.I.volume_music.val,v);
	}
	
	public static void FadeVolumeIG(float p,float delay = 0f,bool stop = false,bool force = false){
		// While disco music plays, fades are ignored unless force is set.
		if(SoundEventManager.I.findcfg(I.music_discotime).isPlaying && !force)return;
		
		// Only a zero-delay call cancels the tracked fade; a delayed call just replaces the
		// reference.
		if(I.fadeRoutine != null && delay == 0f){
			I.StopCoroutine(I.fadeRoutine);
		}
		
		I.fadeRoutine = I.fadeVolumeIG(p,delay,stop);
		
		I.StartCoroutine(I.fadeRoutine);
	}
	
	private IEnumerator fadeVolumeIG(float p,float delay,bool stop){
		float _f = SoundEventManager.I.findcfg(I.music_game).globalMulVolume;
		// Fades from the current volume to p times the startup volume, e.g. p 0.25 with startup
		// 0.8 ends at 0.2.
		float _t = maxVolumeMusic * p;
		float _factor = 0f;
		
		//wait
		yield return new WaitForSeconds(delay);
		// A restore to full volume is dropped if disco music started during the delay.
		if(SoundEventManager.I.findcfg(I.music_discotime).isPlaying && p == 1f)
			yield break;
		
		//fade
		while(_factor < 1f){
			// A rate of 2.5 per second makes each fade last about 0.4 s.
			_factor += Time.deltaTime*2.5f;
			SoundEventManager.I.findcfg(I.music_game).globalMulVolume = Mathf.Lerp(_f,_t,_factor);
			yield return new WaitForEndOfFrame();
		}
		
		//stop music if needed
		if(stop && SoundEventManager.I.findcfg(I.music_game).isPlaying)
			SoundEventManager.I.StopLoopNow(I.music_game);
		
		fadeRoutine = null;
	}
	
	public static void PlayBubble(){
		// Post-increment walks the explosion clips round-robin: with three clips, calls play 0, 1,
		// 2, 0.
		SoundEventManager.I.PlayMulti(I.bubble_explosion[I.id_bubble++ % I.bubble_explosion.Length],0f);
	}
	
}
