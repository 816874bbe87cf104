/*
 * Plays pooled sound effects through a lazily created singleton that persists across scene loads.
 * The Instance getter loads the clips through Config, builds a container GameObject, parents it
 * under "Controllers" when one exists, and sets per-effect pool caps. PlayEffect reuses the first
 * idle AudioSource in an effect's pool. It creates a new child AudioSource only when none is idle
 * and the pool is below its cap, which defaults to 1, and otherwise drops the request. Playback is
 * skipped when the saved "sound" preference is 0.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class SoundEffectsController : MonoBehaviour
{
	/// <summary>
	/// Assigned only by the Instance getter, so any other SoundEffectsController component is not
	/// reachable through Instance.
	/// </summary>
	private static SoundEffectsController instance;
	/// <summary>
	/// Pool size limit per effect; effects without an entry here are capped at one source.
	/// </summary>
	private Dictionary<soundEffectsTypes, int> effectsMaxCount = new Dictionary<soundEffectsTypes, int> () ;
	private Dictionary<soundEffectsTypes, float> effectsVolume = new Dictionary<soundEffectsTypes, float> () ;
	/// <summary>
	/// AudioSources for each effect in creation order; the index returned by
	/// CreateNewAudioSourceEffect is a position in this list.
	/// </summary>
	private Dictionary<soundEffectsTypes, ArrayList> effectsInstantiated = new Dictionary<soundEffectsTypes, ArrayList> () ;
	private Dictionary<string, AudioSource> musicInstantiated = new Dictionary<string, AudioSource> () ;

	private void Awake()
	{
		// Keeps the container and every child AudioSource under it alive across scene loads.
		DontDestroyOnLoad (gameObject) ;
	}

	private void OnEnable()
	{
	}

	private SoundEffectsController()
	{
	}

	public static SoundEffectsController Instance
	{
		get
		{
			if (instance == null)
			{
                // Loaded before any source exists because GetAudioClip reads the clip table when
                // the first source is built.
                Config.LoadSoundEffects();
                GameObject container = new GameObject ();
				instance = container.AddComponent<SoundEffectsController> () ;
				container.name = "SoundEffectsContainer" ;

				GameObject goControllers = GameObject.Find("Controllers") ;
				if (goControllers != null)
				{
					container.transform.parent = goControllers.transform ;
				}

				// For example, game_use_bomb capped at 2 allows two overlapping plays; a third
				// request while both still play is dropped.
				instance.effectsMaxCount[soundEffectsTypes.game_break_ice] = 3;
                instance.effectsMaxCount[soundEffectsTypes.game_lock] = 3;
                instance.effectsMaxCount[soundEffectsTypes.game_create_bomb] = 3;
                instance.effectsMaxCount[soundEffectsTypes.game_create_hypercube] = 3;
                instance.effectsMaxCount[soundEffectsTypes.game_create_star_bomb] = 3;
                instance.effectsMaxCount[soundEffectsTypes.game_hummer_booster_bomb] = 3;
                instance.effectsMaxCount[soundEffectsTypes.game_hyper_cube_lightning] = 3;
                instance.effectsMaxCount[soundEffectsTypes.game_unlock] = 3;
                instance.effectsMaxCount[soundEffectsTypes.game_use_bomb] = 2;
                instance.effectsMaxCount[soundEffectsTypes.game_use_dynamite] = 2;
                instance.effectsMaxCount[soundEffectsTypes.game_use_hand] = 2;
                instance.effectsMaxCount[soundEffectsTypes.game_use_hypercube] = 2;
                instance.effectsMaxCount[soundEffectsTypes.game_use_star_bomb] = 2;
            }
			return instance ;
		}
	}

	public void PlayEffectDelay(soundEffectsTypes effect, float time)
	{
		// The coroutine runs on this component, so destroying or disabling the container cancels
		// delayed plays that are still waiting; delayed plays never loop.
		StartCoroutine(WaitForEffect(effect, time)) ;
	}

	IEnumerator WaitForEffect(soundEffectsTypes effect, float time) 
	{
		yield return new WaitForSeconds(time) ;
		PlayEffect(effect, false) ;
	}

	public void PlayEffect(soundEffectsTypes effect)
	{
		PlayEffect(effect, false) ;
	}

	public void PlayEffect(soundEffectsTypes effect, bool loop)
	{
		if (!effectsInstantiated.ContainsKey(effect))
		{
			// Created on first use so that CreateNewAudioSourceEffect can Add to the list without
			// checking for it.
			effectsInstantiated[effect] = new ArrayList (4) ;
		}

		int id = -1 ;
		// The first source that is not playing is reused; null entries are skipped.
		for (int i = 0; i < effectsInstantiated[effect].Count; i++)
		{
			if (effectsInstantiated[effect][i] != null)
			{
				AudioSource audioSource = (AudioSource)effectsInstantiated[effect][i] ;
				if (!audioSource.isPlaying)
				{
					id = i ;
					break ;
				}
			}
		}

		int effectCount = 1 ;		
		if (effectsMaxCount.ContainsKey(effect))
		{
			effectCount = effectsMaxCount[effect] ;
		}

		// A new source is created only when none is idle and the pool is below its cap.
		if (id == -1 && effectsInstantiated[effect].Count < effectCount)
		{
			// For an effect with no cap entry, the first call creates index 0; a second call while
			// it still plays finds no idle source, 1 is not below the cap of 1, so id stays -1 and
			// nothing plays.
			id = CreateNewAudioSourceEffect (effect) ;
		}
		
		if (id != -1)
		{
            AudioSource audioSource = (AudioSource)effectsInstantiated[effect][id] ;

            bool isPowerOn = true;

            // A missing key counts as sound on, and only a stored 0 mutes; a muted request can
            // still have created a pooled source above.
            if(PlayerPrefs.HasKey("sound") && PlayerPrefs.GetInt("sound") == 0)
            {
                isPowerOn = false;
            }

			if (isPowerOn)
			{
				audioSource.loop = loop ;

				// The saved "soundVol" volume, 1 when none is saved. Either way it replaces any
				// per-effect volume set at creation.
				float effVol = 1f ;
				if (PlayerPrefs.HasKey("soundVol"))
				{
					effVol = PlayerPrefs.GetFloat("soundVol");
				}
				audioSource.volume = effVol ;

				audioSource.Play () ;
			}
		}
	}
	
	public void StopEffect(soundEffectsTypes effect)
	{
		// Acts on the first pooled source only, and does nothing for an effect that has never been
		// played.
		if (effectsInstantiated.ContainsKey(effect) && effectsInstantiated[effect][0] != null)
		{
			AudioSource audioSource = (AudioSource)effectsInstantiated[effect][0] ;
			if (audioSource.isPlaying)
			{
				audioSource.Stop () ;
			}
		}
	}

	private int CreateNewAudioSourceEffect(soundEffectsTypes effect)
	{
		int effectCount = 1 ;		
		if (effectsMaxCount.ContainsKey(effect))
		{
			effectCount = effectsMaxCount[effect] ;
		}

		// PlayEffect has already created the list, so this guard only refuses when the pool is at
		// its cap.
		if (effectsInstantiated.ContainsKey(effect) && effectsInstantiated[effect].Count >= effectCount)
		{
			return -1 ;
		}

		GameObject container = new GameObject () ;
		// Each source gets its own child object named after the effect and is parented under this
		// controller, so it persists with it.
		container.name = effect.ToString() ;
		container.transform.parent = this.transform ;
		AudioSource audioSource = container.AddComponent<AudioSource>() ;
		audioSource.clip = GetAudioClip(effect) ;
		if (effectsVolume.ContainsKey(effect))
		{
			audioSource.volume = effectsVolume[effect] ;
		}
		effectsInstantiated [effect].Add(audioSource) ;
		// The new source was appended, so its index is the last position in the pool.
		return (effectsInstantiated [effect].Count - 1) ;
	}

	private AudioClip GetAudioClip(soundEffectsTypes effect)
	{
        return Config.allAudioClips[effect] ;
	}

	private void CreateNewAudioSourceMusic(string name)
	{
		GameObject container = new GameObject () ;
		container.name = name ;
		container.transform.parent = this.transform ;
		AudioSource audioSource = container.AddComponent<AudioSource>() ;
		// The source is stored under the same name and replaces any earlier entry for that name.
		audioSource.clip = Config.audioClips[name] ;
		musicInstantiated[name] = audioSource ;	
	}	
}
