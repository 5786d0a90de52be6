/*
 * Plays sound effects by enum key over a fixed pool of AudioSource components created on this
 * object, with settings taken from the SoundEffect components found under it in Awake. Static
 * wrappers forward to the last instance that ran Awake. Before that, they return without doing
 * anything. play either starts a sound at once or queues it in the parallel delayingEffects and
 * delayTimes lists, which Update counts down. Channels move between the empty, simple, update and
 * paused lists. playNow takes channels from the empty list, and Update, stop and pause move them
 * on or back. Simple channels just run one clip to its end, while update channels need per-frame
 * handling for time limits, clip chains or singleton tracking.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour
{
	public enum SFX {
		music,
		nature,
		flap,attack,bomb,collision,
		cube_in,cube_out,
		flower,
		shock,
		run,landing,
		laser,
		magnet_start,magnet_stop,
		click,swipe,
		coin,
		fill,rocket,
		shield_start,shield_stop,
		stash,stick,net,mine,
		panel,buy,countdown,gem,
		scoring,back,
		bowling_start,bowling_stop,bowling_shoot,bowling_hit,falling_UFO,
		menu_music,
		counting,tablaPorog,
		revive,
		error,
		shake,
		reward,reward_flop,
		slam
	}
	
	/// <summary>
	/// Read only in Awake, so changing it later has no effect. It caps how many sounds can play at
	/// once.
	/// </summary>
	public int ChannelsCount = 10;
	
	/// <summary>
	/// Holds the first SoundEffect found for each key; later duplicates are logged and dropped.
	/// </summary>
	Dictionary<SFX,SoundEffect> dict;
	
	/// <summary>
	/// Free channels, waiting for playNow.
	/// </summary>
	List<AudioSource> emptyChannels;
	List<AudioSource> simpleChannels;
	List<AudioUpdateExtras> updateChannels;
	List<AudioUpdateExtras> pausedChannels;
	
	/// <summary>
	/// Per-channel state for update channels: clips is the play order, actClip the index into it,
	/// and duration the seconds left, with -1 meaning no limit.
	/// </summary>
	class AudioUpdateExtras{
		public SFX sfx;
		public AudioSource channel;
		public AudioClip[] clips;
		public int actClip;
		public bool randomPlay;
		public float duration = -1f;
	}
	
	
	static AudioManager instance;

	void Awake(){
		instance = this;
		SoundEffect[] effects = GetComponentsInChildren<SoundEffect>();
		dict = new Dictionary<SFX, SoundEffect> ();
		for (int i=0;i<effects.Length;i++) {
			if(dict.ContainsKey(effects[i].sfx)){
				Debug.LogWarning("AudioManager: dupla kulcs! "+effects[i].sfx);
			}else{
				dict.Add(effects[i].sfx, effects[i]);
			}
		}
		
		emptyChannels=new System.Collections.Generic.List<AudioSource>();
		for (int i=0;i<ChannelsCount;i++) {
			AudioSource ch;
			// playOnAwake is turned off so the new channels stay silent until playNow gives them a
			// clip.
			emptyChannels.Add(ch=gameObject.AddComponent<AudioSource>());
			ch.playOnAwake=false;
		}
		
		simpleChannels=new List<AudioSource>();
		updateChannels=new List<AudioUpdateExtras>();
		delayingEffects=new List<SoundEffect>();
		delayTimes=new List<float>();
		pausedChannels=new List<AudioUpdateExtras>();
	}
	
	public static void PlayDelayed(SFX sfx,float delay){
		if (instance == null) {
			return;
		}

		instance.playDelayed (sfx, delay);
	}
	
	public static void Play(SFX sfx){
		if (instance == null) {
			return;
		}
		instance.play(sfx);
	}
	/// <summary>
	/// A key with no SoundEffect is ignored. A nonzero se.delay queues the effect instead of
	/// playing it now.
	/// </summary>
	void play(SFX sfx){
		if (dict.ContainsKey (sfx)) {
			SoundEffect se=dict[sfx];
			if(se.delay!=0){
				delayingEffects.Add(se);
				delayTimes.Add (se.delay);
			}else{
				playNow(se);
			}
		}
	}
	/// <summary>
	/// The given delay replaces se.delay. Even a delay of 0 or less waits until the next Update.
	/// </summary>
	void playDelayed(SFX sfx,float delay){
		if (dict.ContainsKey (sfx)) {
			SoundEffect se=dict[sfx];
			delayingEffects.Add(se);
			delayTimes.Add (delay);
		}
	}
	
	void playNow(SoundEffect se){
		// Singleton effects always get an update channel, so a live one is found by scanning
		// updateChannels for the same key.
		if(se.singleton){
			foreach(AudioUpdateExtras ch in updateChannels){
				if(ch.sfx==se.sfx){
					//Volt élő!
					return;
				}
			}
		}
		if (emptyChannels.Count > 0) {
			AudioSource ac=emptyChannels[0];
			emptyChannels.RemoveAt(0);
			ac.volume=se.volume;
			ac.pitch=se.pitch;
			ac.priority=se.priority;
			// music and menu_music follow the music setting; every other key follows the sound
			// setting. A setting of 0 mutes the channel.
			ac.mute=((se.sfx == SFX.music||se.sfx == SFX.menu_music) && UserStats.settings_musicOn == 0) || (se.sfx != SFX.music&&se.sfx!=SFX.menu_music && UserStats.settings_soundOn == 0);
			
			// Per-frame handling is needed for a time limit, several clips to chain, or a
			// singleton to track.
			if(se.playDuration!=-1||((se.clips.Length>1&&se.playAllClip)||se.singleton)){
				//update kell rá!
				
				AudioUpdateExtras aue=new AudioUpdateExtras();
				aue.sfx=se.sfx;
				aue.channel=ac;
				aue.duration=se.playDuration;
				// With a time limit and one clip in use, that clip loops until Update's countdown
				// stops it. With several chained clips, each plays once and Update advances to the
				// next.
				if(se.playDuration!=-1){
					//Max. ennyi időre szól
					if (se.clips.Length == 1 || !se.playAllClip) {
						//Durationé a hangfájl
						ac.loop=true;
					}else{
						//Minden fájl le lesz játszva
						ac.loop=false;
					}
				}else{
					//Végigjátszik
					ac.loop=false;
				}
				if(se.playDuration!=-1||se.playAllClip){
					//Le kell játszani a clipeket
					if (se.playRandomClip) {
						//Várva várt random
						List<AudioClip> lst = new System.Collections.Generic.List<AudioClip> (se.clips);
						
						// Draws without replacement, so each clip appears exactly once; for
						// example, A,B,C might become C,A,B.
						aue.clips = new AudioClip[se.clips.Length];
						aue.randomPlay = true;
						for (int i=0; i<aue.clips.Length; i++) {
							int p = UnityEngine.Random.Range (0, lst.Count);
							aue.clips [i] = lst [p];
							lst.RemoveAt (p);
						}
					} else {
						//Egyszerűen sorban	
						aue.clips = new AudioClip[se.clips.Length];
						for (int i=0; i<aue.clips.Length; i++) {
							aue.clips [i] = se.clips [i];
						}
					}
				}else{
					//Csak egy fájl
					aue.clips=new AudioClip[1];
					if(se.playRandomClip){
						aue.clips[0]=se.clips[UnityEngine.Random.Range(0,se.clips.Length)];
					}else{
						aue.clips[0]=se.clips[0];
					}
				}
				updateChannels.Add(aue);
				ac.clip=aue.clips[0];
				if(se.randomStartPos){
					// Starts at a random point within the first clip.
					ac.time=ac.clip.length*(float)Gamelogic.random.NextDouble();
				}
				
			}else{
				//Nem kell semmi extra
				simpleChannels.Add(ac);
				ac.loop=false;
				if(se.playRandomClip){
					ac.clip=se.clips[Gamelogic.random.Next(se.clips.Length)];
				}else{
					ac.clip=se.clips[0];
				}
			}
			ac.Play();
			
		} else {
			// No free channel, so a simple channel may be taken. Among those whose priority number
			// is below se.priority, the smallest one is stopped and freed, then playNow retries
			// and finds it free. For example, channels at 50, 20 and 80 with se.priority 60 give
			// up the 20 one. Update channels are never taken, and if none qualifies the effect is
			// dropped.
			int min=-1;
			for(int i=0;i<simpleChannels.Count;i++){
				if(simpleChannels[i].priority<se.priority){
					if(min==-1||simpleChannels[i].priority<simpleChannels[min].priority){
						min=i;
					}
				}
			}
			if(min!=-1){
				AudioSource act=simpleChannels[min];
				act.Stop();
				
				simpleChannels.RemoveAt(min);
				emptyChannels.Add(act);
				playNow(se);
			}
		}
		
	}
	
	public static void Stop(SFX sfx){
		if (instance == null) {
			return;
		}		
		instance.stop(sfx);
	}
	void stop(SFX sfx){
		// Going backwards keeps RemoveAt from skipping entries. Only update channels (paused ones
		// too) and pending delays are stopped; simple channels play to their end.
		for(int i=delayingEffects.Count-1;i>=0;i--){
			if(delayingEffects[i].sfx==sfx){
				delayingEffects.RemoveAt(i);
				delayTimes.RemoveAt(i);
			}
		}
		
		for(int i=updateChannels.Count-1;i>=0;i--){
			if(updateChannels[i].sfx==sfx){
				emptyChannels.Add(updateChannels[i].channel);
				updateChannels[i].channel.Stop();
				updateChannels.RemoveAt(i);
			}
		}
		
		for(int i=pausedChannels.Count-1;i>=0;i--){
			if(pausedChannels[i].sfx==sfx){
				emptyChannels.Add(pausedChannels[i].channel);
				pausedChannels[i].channel.Stop();
				pausedChannels.RemoveAt(i);
			}
		}
	}
	
	public static void Pause(bool value,bool forcedPause=false){
		if (instance == null) {
			return;
		}	
		instance.pause (value,forcedPause);
	}
	/// <summary>
	/// While anything is paused, a second pause returns at once. Without forcedPause, only pausable
	/// effects stop. Simple channels are never paused.
	/// </summary>
	void pause(bool value,bool forcedPause=false){
		if (value) {
			//Pause
			if(pausedChannels.Count!=0){
				//Már szóval van! NINCS TÖBbször!
				return;
			}
			for(int i=updateChannels.Count-1;i>=0;i--){
				if(dict[updateChannels[i].sfx].pausable||forcedPause){
					pausedChannels.Add(updateChannels[i]);
					updateChannels[i].channel.Pause();
					updateChannels.RemoveAt(i);
				}
			}
			
		}else{
			//Unpause
			for(int i=0;i<pausedChannels.Count;i++){
				pausedChannels[i].channel.Play();
				updateChannels.Add(pausedChannels[i]);
			}
			pausedChannels.Clear();
			
		}
	}

	void Update(){
		for(int i=updateChannels.Count-1;i>=0;i--){
			bool upd=false;
			// The countdown runs only for durations below 1000. Larger values leave the channel
			// without a time limit.
			if(updateChannels[i].duration!=-1&&updateChannels[i].duration<1000){
				upd=true;
				updateChannels[i].duration-=Time.deltaTime;
				if(updateChannels[i].duration<=0){
					updateChannels[i].channel.Stop();
					emptyChannels.Add(updateChannels[i].channel);
					updateChannels.RemoveAt(i);
					continue;
				}
			}
			
			// When the current clip ends, the next one starts. After the last clip, a timed effect
			// restarts from clip 0, reshuffled if random, while an untimed one frees its channel.
			if(updateChannels[i].clips.Length>1){
				upd=true;
				//Több clip is van, nem a legelső fut, hanem VAGY idő, VAGY az összes!
				if(!updateChannels[i].channel.isPlaying){
					//Clip ended, But its not the end!
					updateChannels[i].actClip++;
					if(updateChannels[i].actClip==updateChannels[i].clips.Length){
						//Végigfutottak az összes clipen
						if(updateChannels[i].duration!=-1){
							//If it have duration, just start from the beginning
							updateChannels[i].actClip=0;
							
							if(updateChannels[i].randomPlay){
								List<AudioClip> lst = new System.Collections.Generic.List<AudioClip> (updateChannels[i].clips);
								for (int j=0; j<updateChannels[i].clips.Length; j++) {
									int p = UnityEngine.Random.Range (0, lst.Count);
									updateChannels[i].clips [j] = lst [p];
									lst.RemoveAt (p);
								}								
							}
						}else{
							//Fejeződött be a lejátszás
							emptyChannels.Add(updateChannels[i].channel);
							updateChannels.RemoveAt(i);
							continue;
						}
					}
					updateChannels[i].channel.clip=updateChannels[i].clips[updateChannels[i].actClip];
					updateChannels[i].channel.Play ();
					
				}
			}
			
			// With no countdown and no chain, for example a single-clip singleton, the channel is
			// freed once Unity reports it has stopped.
			if (!upd&&!updateChannels[i].channel.isPlaying) {
				//Mas triggerel azaz leallhatott a quelle frappe
				emptyChannels.Add(updateChannels[i].channel);
				updateChannels.RemoveAt(i);
			}
		}
		//emptyChannels
		for(int i=simpleChannels.Count-1;i>=0;i--){
			if(!simpleChannels[i].isPlaying){
				emptyChannels.Add(simpleChannels[i]);
				simpleChannels.RemoveAt(i);
			}
		}
		
		// Pending effects go through playNow only when due, so the singleton check and the channel
		// limit apply then, not when the effect was queued.
		for(int i=delayingEffects.Count-1;i>=0;i--){
			delayTimes[i]-=Time.deltaTime;
			if(delayTimes[i]<=0){
				playNow(delayingEffects[i]);
				delayingEffects.RemoveAt(i);
				delayTimes.RemoveAt(i);
			}
		}
	}
	
	/// <summary>
	/// Parallel lists: delayTimes[i] is the seconds left for delayingEffects[i]. Every add and
	/// remove touches both lists at the same index.
	/// </summary>
	List<SoundEffect> delayingEffects;
	List<float> delayTimes;


	/// <summary>
	/// Changes only the first music or menu_music update channel found. New channels take their
	/// mute state from UserStats in playNow.
	/// </summary>
	public static void MuteMusic(bool mute){
		
		if (instance == null) {
			return;
		}
		
		foreach(AudioUpdateExtras ch in instance.updateChannels){
			if(ch.sfx==SFX.music||ch.sfx==SFX.menu_music){
				ch.channel.mute=mute;
				break;
			}
		}
		
	}

	/// <summary>
	/// Simple and paused channels are not touched.
	/// </summary>
	public static void MuteSound(bool mute){
		if (instance == null) {
			return;
		}
		
		foreach(AudioUpdateExtras ch in instance.updateChannels){
			if(ch.sfx!=SFX.music&&ch.sfx!=SFX.menu_music){
				ch.channel.mute=mute;
			}
		}		
	}
}
