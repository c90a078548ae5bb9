/*
 * Keeps one persistent sound manager for the app and exposes it through static methods. Music
 * plays on one looping source: the clip loads asynchronously on first play, later plays and stops
 * fade the volume over 0.3 seconds, and a stop either pauses or, on request, clears the clip.
 * Effects load on demand by name into a cache and play, after an optional delay, on the first idle
 * source of a pool that grows when all are busy. The music and sound switches are saved in
 * PlayerPrefs as On or Off and announced through events.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Holoville.HOTween;

public delegate void SoundManagerEventHandler();

public class SoundManager:MonoBehaviour
{
	/// <summary>
	/// Carries one request through the load and play coroutines, which take a single argument when
	/// started by name.
	/// </summary>
	private class SoundFXParms
	{
		public string name;
		public float delay;
		public bool play;
	};
	
	/// <summary>
	/// Set by the first Awake; all static members go through it, so they need that Awake to have
	/// run.
	/// </summary>
	private static SoundManager instance;
	
	private List<AudioSource> soundAudioSources = new List<AudioSource>();
	/// <summary>
	/// Cache of loaded effect clips keyed by effect name, such as Note1 or Tap.
	/// </summary>
	private Dictionary<string, AudioClip> sounds = new Dictionary<string, AudioClip>();
	
	private AudioSource musicAudioSource;

	private Tweener volumeTween;
	/// <summary>
	/// Stored by each stop request and read when its fade ends.
	/// </summary>
	private bool clearAfterFade;
	
	public static event SoundManagerEventHandler OnMusicEnabledChange;
	public static event SoundManagerEventHandler OnSoundEnabledChange;
	
	private const string MUSIC_VAR_NAME = "Music";
	
	private static bool mMusicEnabled = true;
	public static bool musicEnabled 
	{
		get { return mMusicEnabled; }
		set
		{
			// Acts only on a real change: it starts or fades the music, stores On or Off and
			// raises the event.
			if (mMusicEnabled != value)
			{
				mMusicEnabled = value;

				if (mMusicEnabled)
					instance._PlayMusic();
				else
					instance._StopMusic();
				
				PlayerPrefs.SetString(MUSIC_VAR_NAME, mMusicEnabled ? "On" : "Off");
					
				if (OnMusicEnabledChange != null)
					OnMusicEnabledChange();
			}
		}
	}
	
	private const string SOUND_VAR_NAME = "Sound";

	private static bool mSoundEnabled = true;
	public static bool soundEnabled 
	{
		get { return mSoundEnabled; }
		set
		{
			if (mSoundEnabled != value)
			{
				mSoundEnabled = value;
				
				// Turning sounds off leaves effects that are already playing alone; it only blocks
				// new ones.
				PlayerPrefs.SetString(SOUND_VAR_NAME, mSoundEnabled ? "On" : "Off");
				
				if (OnSoundEnabledChange != null)
					OnSoundEnabledChange();
			}
		}
	}

	private string musicName = string.Empty;
	/// <summary>
	/// Starts at 0, so the first next-music call yields music_1.
	/// </summary>
	private int musicId;
	private AudioClip musicClip;
	
	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			// Any later copy is destroyed at once and returns before it reads settings or adds
			// sources, so the first one keeps its state.
			DestroyImmediate(gameObject);
			return;
		}
			
		// Only "On" counts as enabled, any other stored text means off.
		if (PlayerPrefs.HasKey(MUSIC_VAR_NAME))
			mMusicEnabled = PlayerPrefs.GetString(MUSIC_VAR_NAME) == "On";
		
		if (PlayerPrefs.HasKey(SOUND_VAR_NAME))
			mSoundEnabled = PlayerPrefs.GetString(SOUND_VAR_NAME) == "On";
			
		// The music source loops and waits for an explicit Play.
		musicAudioSource = gameObject.AddComponent<AudioSource>();
		musicAudioSource.playOnAwake = false;
		musicAudioSource.loop = true;
	}
	
	public static void Init()
	{
		// Preloads the eight note effects without playing them, since play stays false.
		for (int i = 1; i <= 8; i++)
		{
			SoundFXParms parms = new SoundFXParms();
			parms.name = "Note" + i;
			instance.StartCoroutine("_LoadSoundFX", parms);
		}
		
		// Creates 25 effect sources up front; GetFreeSoundAudioSource adds more only when all are
		// busy.
		for (int i = 0; i < 25; i++)
		{
			AudioSource audioSource = instance.gameObject.AddComponent<AudioSource>();
			audioSource.playOnAwake = false;
			instance.soundAudioSources.Add(audioSource);
		}
	}
	
	public static void PlayNextMusic()
	{
		instance._PlayNextMusic();
	}
	
	public static void PlayMusic()
	{
		instance._PlayMusic();
	}
	
	public static void StopMusic(bool clear = false)
	{
		instance._StopMusic(clear);
	}
	
	private void _PlayNextMusic()
	{
		musicId++;
		if (musicId == 2)
			musicId = 1;
			
		// The new name takes effect only when no clip is loaded, because _PlayMusic resumes a
		// loaded clip as it is; a clearing stop resets the clip.
		musicName = "music_" + musicId;
		
		if (musicEnabled)
			_PlayMusic();
	}
	
	/// <summary>
	/// Loads the clip on first play; later plays resume the paused source and fade it back in.
	/// </summary>
	private void _PlayMusic()
	{
		// On first play, or after a clearing stop, start the async load, which plays at full
		// volume itself without a fade.
		if (musicClip == null)
		{
			StartCoroutine("_LoadMusic");
			return;
		}

		// Killing a running fade first keeps a half-finished stop fade from pausing the music
		// after it restarts.
		if (volumeTween != null)
			HOTween.Kill(volumeTween);

		musicAudioSource.Play();

		TweenParms parms = new TweenParms();
		parms.Prop("volume", 1f);
		parms.Ease(EaseType.Linear);
		parms.UpdateType(UpdateType.TimeScaleIndependentUpdate);
		parms.OnComplete(PlayTweenComplete);

		// Fades from the current volume to 1 over 0.3 s, independent of time scale, so it also
		// runs when the time scale is 0.
		volumeTween = HOTween.To(musicAudioSource, 0.3f, parms);
	}
	
	private IEnumerator _LoadMusic()
	{
		ResourceRequest musicRequest = Resources.LoadAsync<AudioClip>("Sound/" + musicName);
		
		while (!musicRequest.isDone)
			yield return null;
			
		yield return musicRequest;
		
		musicClip = (AudioClip)musicRequest.asset;
		
		musicAudioSource.clip = musicClip;
		musicAudioSource.volume = 1;
		musicAudioSource.Play();
	}
	
	private void PlayTweenComplete()
	{
		volumeTween = null;
	}
	
	private void _StopMusic(bool clear = false)
	{
		// Cancels a pending load so a clip still loading can't start playing after the stop.
		StopCoroutine("_LoadMusic");
		
		clearAfterFade = clear;
		
		if (volumeTween != null)
			HOTween.Kill(volumeTween);

		TweenParms parms = new TweenParms();
		parms.Prop("volume", 0f);
		parms.Ease(EaseType.Linear);
		parms.UpdateType(UpdateType.TimeScaleIndependentUpdate);
		parms.OnComplete(StopTweenComplete);

		volumeTween = HOTween.To(musicAudioSource, 0.3f, parms);
	}
	
	private void StopTweenComplete()
	{
		volumeTween = null;
		
		// A clearing stop drops the clip so the next play loads musicName again; otherwise the
		// source pauses and a later play resumes from there.
		if (clearAfterFade)
		{
			musicAudioSource.Stop();
			musicAudioSource.clip = null;
			musicClip = null;
		}
		else
			musicAudioSource.Pause();
	}
	
	public static void PlaySoundFX(SoundFX soundFx, float delay = 0f)
	{
		// The enum member's name is the cache key, e.g. SoundFX.Tap becomes Tap.
		instance._PlaySoundFX(soundFx.ToString(), delay);
	}
	
	public static void PlaySoundFX(string name, float delay = 0f)
	{
		instance._PlaySoundFX(name, delay);
	}
	
	private void _PlaySoundFX(string name, float delay = 0f)
	{
		SoundFXParms parms = new SoundFXParms();
		parms.name = name;
		parms.delay = delay;
		parms.play = true;
		
		// A cached effect plays only when sounds are on; an uncached one is loaded first, and the
		// load coroutine decides whether to play it.
		if (sounds.ContainsKey(name))
		{
			if (mSoundEnabled)
				StartCoroutine("_PlayDelayedSoundFX", parms);
		}
		else
			StartCoroutine("_LoadSoundFX", parms);
	}

	private IEnumerator _LoadSoundFX(SoundFXParms parms)
	{
		string clipName = string.Empty;
		
		// Maps effect names to clip resources under Sound; the eight notes run from do up to do2.
		if (parms.name == "Note1") clipName = "sound_note_1_do";
		else if (parms.name == "Note2") clipName = "sound_note_2_si";
		else if (parms.name == "Note3") clipName = "sound_note_3_la";
		else if (parms.name == "Note4") clipName = "sound_note_4_sol";
		else if (parms.name == "Note5") clipName = "sound_note_5_fa";
		else if (parms.name == "Note6") clipName = "sound_note_6_mi";
		else if (parms.name == "Note7") clipName = "sound_note_7_re";
		else if (parms.name == "Note8") clipName = "sound_note_8_do2";
		
		else if (parms.name == "Open") clipName = "sound_open";
		else if (parms.name == "Tap") clipName = "sound_tap";
		
		ResourceRequest soundRequest = Resources.LoadAsync<AudioClip>("Sound/" + clipName);
		while (!soundRequest.isDone)
			yield return null;
			
		yield return soundRequest;
			
		AudioClip soundClip = (AudioClip)soundRequest.asset;
		// The clip is cached even when sounds are off, so a later request plays from the cache; if
		// two requests start loads for the same name, the later write wins.
		sounds[parms.name] = soundClip;
		
		if (parms.play && mSoundEnabled)
			StartCoroutine("_PlayDelayedSoundFX", parms);
	}

	private IEnumerator _PlayDelayedSoundFX(SoundFXParms parms)
	{
		yield return new WaitForSeconds(parms.delay);
		
		AudioSource source = GetFreeSoundAudioSource();
		source.clip = sounds[parms.name];
		source.Play();
	}
	
	private AudioSource GetFreeSoundAudioSource()
	{
		AudioSource freeSource = null;
		
		// Takes the first source that isn't playing; e.g. with sources 0 and 1 busy and 2 idle,
		// source 2 is reused.
		foreach (AudioSource source in soundAudioSources)
		{
			if (!source.isPlaying)
			{
				freeSource = source;
				break;
			}
		}
		
		// When all sources are busy a new one is added and kept, so the pool only grows.
		if (freeSource == null)
		{
			freeSource = gameObject.AddComponent<AudioSource>();
			freeSource.playOnAwake = false;
			soundAudioSources.Add(freeSource);
		}

		return freeSource;
	}
}
