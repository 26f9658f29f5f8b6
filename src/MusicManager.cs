/*
 * Keeps one persistent audio player: the first instance survives scene loads, and any later one
 * destroys its own GameObject. On Awake it reads SoundConfig and creates a child GameObject with a
 * non-auto-playing AudioSource for each clip. These sources are stored in dictionaries keyed by
 * SoundType or by character or unit name. Play methods look up a source, optionally after a delay
 * coroutine, and play it; the two background music tracks stop each other. Init must run before
 * any play call because the dictionaries are only created there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class MusicManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; GameBoard reaches the manager through it.
    /// </summary>
    public static MusicManager Instance;

    public SoundConfig Config;

    private Dictionary<SoundType, AudioSource> _audioSources;
    private Dictionary<string, AudioSource> _audioCharacterHappySources;
    private Dictionary<string, AudioSource> _audioCharacterIdleSources;
    private Dictionary<string, AudioSource> _audioUnitIdleSources;
    private Dictionary<string, AudioSource> _audioUnitMissSources;
    private Dictionary<string, AudioSource> _audioUnitHitSources;
    private Dictionary<string, AudioSource> _audioUnitDeadSources;

    private void Awake()
    {
        // A second manager destroys its own GameObject, so Instance and its already built sources
        // stay unchanged.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            Init();
        }
    }

    private void Init()
    {
        _audioSources = new Dictionary<SoundType, AudioSource>();
        _audioCharacterHappySources = new Dictionary<string, AudioSource>();
        _audioCharacterIdleSources = new Dictionary<string, AudioSource>();
        _audioUnitIdleSources = new Dictionary<string, AudioSource>();
        _audioUnitMissSources = new Dictionary<string, AudioSource>();
        _audioUnitHitSources = new Dictionary<string, AudioSource>();
        _audioUnitDeadSources = new Dictionary<string, AudioSource>();

        CreateSimpleSounds();
        CreateCharacterSounds();
        CreateUnitSounds();
    }

    private void CreateSimpleSounds()
    {
        for (int i = 0; i < Config.Sounds.Count; i++)
        {
            Sound sound = Config.Sounds[i];
            // Entries without a clip are skipped, so PlaySound with that type throws; a repeated
            // SoundType makes Dictionary.Add throw.
            if (sound.Clip != null)
            {
                AudioMixerGroup audioMixerGroup = GetAudioMixer(sound);
                AudioSource audioSource = CreateAudioSource(sound.name, audioMixerGroup, sound.IsLoop, sound.Clip);
                _audioSources.Add(sound.SoundType, audioSource);
            }
        }
    }

    private void CreateCharacterSounds()
    {
        for (int i = 0; i < Config.CharacterSoundses.Characters.Count; i++)
        {
            CharacterSoundState state = Config.CharacterSoundses.Characters[i];
            // Character and unit sources always go to the Sound mixer group and never loop; a
            // repeated name makes Add throw.
            AudioSource audioSource = CreateAudioSource(state.name, Config.Sound, false, state.Happy);
            _audioCharacterHappySources.Add(state.name, audioSource);

            AudioSource audioSourceIdle = CreateAudioSource(state.name, Config.Sound, false, state.Idle);
            _audioCharacterIdleSources.Add(state.name, audioSourceIdle);
        }
    }

    private void CreateUnitSounds()
    {
        for (int i = 0; i < Config.UnitSoundses.Characters.Count; i++)
        {
            UnitSoundState state = Config.UnitSoundses.Characters[i];
            AudioSource audioSourceIdle = CreateAudioSource(state.name, Config.Sound, false, state.Idle);
            _audioUnitIdleSources.Add(state.name, audioSourceIdle);
            AudioSource audioSourceMiss = CreateAudioSource(state.name, Config.Sound, false, state.Miss);
            _audioUnitMissSources.Add(state.name, audioSourceMiss);
            AudioSource audioSourceHit = CreateAudioSource(state.name, Config.Sound, false, state.Hit);
            _audioUnitHitSources.Add(state.name, audioSourceHit);
            AudioSource audioSourceDead = CreateAudioSource(state.name, Config.Sound, false, state.Dead);
            _audioUnitDeadSources.Add(state.name, audioSourceDead);
        }
    }

    /// <summary>
    /// Maps the sound's group to a mixer group from the config; an unset group in the config, or a
    /// group value other than Music or Sound, throws.
    /// </summary>
    private AudioMixerGroup GetAudioMixer(Sound sound)
    {
        AudioMixerGroup output = null;

        switch (sound.Group)
        {
            case SoundGroup.Music:
                output = Config.Music;
                break;
            case SoundGroup.Sound:
                output = Config.Sound;
                break;
        }

        if (output == null)
        {
            throw new Exception("Check config for groups");
        }

        return output;
    }

    private AudioSource CreateAudioSource(string nameGameObject, AudioMixerGroup group, bool isLoop, AudioClip clip)
    {
        var sourceObject = new GameObject(nameGameObject);
        sourceObject.transform.parent = transform;
        sourceObject.transform.position = Vector3.zero;
        var audioSource = sourceObject.AddComponent<AudioSource>();
        audioSource.outputAudioMixerGroup = group;
        audioSource.loop = isLoop;
        audioSource.playOnAwake = false;
        audioSource.clip = clip;
        return audioSource;
    }

    /// <summary>
    /// Throws at once for a type with no source; the isPlaying check runs after the delay, so a
    /// sound already playing then is left as is rather than restarted.
    /// </summary>
    public void PlaySound(SoundType type, float delay = 0f)
    {
        if (!_audioSources.ContainsKey(type))
        {
            throw new Exception("No sound in config, " + type);
        }

        StartCoroutine(Wait(delay, () =>
        {
            if (_audioSources[type].isPlaying == false)
            {
                StopOtherSounds(type);
                _audioSources[type].Play();
            }
        }));
    }

    /// <summary>
    /// Only the two background tracks are exclusive: starting one stops the other, and both must
    /// exist in the config or the lookup throws.
    /// </summary>
    private void StopOtherSounds(SoundType type)
    {
        switch (type)
        {
            case SoundType.BackgoundMusic:
                _audioSources[SoundType.BackgoundMusicOnPlay].Stop();
                break;
            case SoundType.BackgoundMusicOnPlay:
                _audioSources[SoundType.BackgoundMusic].Stop();
                break;
        }
    }

    /// <summary>
    /// Runs on this persistent manager, so a delayed sound still plays after the caller's scene is
    /// unloaded.
    /// </summary>
    private IEnumerator Wait(float wait, Action callback)
    {
        yield return new WaitForSeconds(wait);
        callback.Invoke();
    }

    public void PlayCharacterHappy(string _sound)
    {
        PlayCharState(_sound, _audioCharacterHappySources);
    }

    public void PlayCharacterIdle(string _sound)
    {
        PlayCharState(_sound, _audioCharacterIdleSources);
    }

    /// <summary>
    /// Uses the unit entry named "1"; the config must contain that name or the lookup throws.
    /// </summary>
    public void PlayUnitIdleForSoundSettings()
    {
        PlayCharState("1", _audioUnitIdleSources);
    }

    public void PlayUnitIdle(string _sound)
    {
        PlayCharState(_sound, _audioUnitIdleSources);
    }

    /// <summary>
    /// The delay comes before the lookup, so a bad name throws only when the wait ends.
    /// </summary>
    public void PlayUnitMiss(string _sound, float delay = 0f)
    {
        StartCoroutine(Wait(delay, () =>
        {
            PlayCharState(_sound, _audioUnitMissSources);
        }));
    }

    public void PlayUnitHit(string _sound, float delay = 0f)
    {
        StartCoroutine(Wait(delay, () =>
        {
            PlayCharState(_sound, _audioUnitHitSources);
        }));
    }

    public void PlayUnitDead(string _sound, float delay = 0f)
    {
        StartCoroutine(Wait(delay, () =>
        {
            PlayCharState(_sound, _audioUnitDeadSources);
        }));
    }

    /// <summary>
    /// Null or empty names only log a warning, and an unknown name throws. A source that is already
    /// playing is stopped and restarted from the beginning, unlike in PlaySound.
    /// </summary>
    private void PlayCharState(string _soundName, Dictionary<string, AudioSource> dictionary)
    {
        if (string.IsNullOrEmpty(_soundName))
        {
            Debug.LogWarning("key is null or empty");
            return;
        }
        if (!dictionary.ContainsKey(_soundName))
        {
            throw new Exception("Sound not found, check config");
        }
        if (dictionary[_soundName].isPlaying)
        {
            dictionary[_soundName].Stop();
        }
        dictionary[_soundName].Play();
    }
}
