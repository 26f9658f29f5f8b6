/*
 * Holds the sound configuration asset, created from the System/SoundConfig menu, that MusicManager
 * reads: mixer groups, per-name character and unit clips, and typed simple sounds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

[CreateAssetMenu(fileName = "SoundConfig", menuName = "System/SoundConfig", order = 1)]
public class SoundConfig : ScriptableObject
{
    public AudioMixerGroup Sound, Music;

    public CharacterSounds CharacterSoundses;
    public UnitSounds UnitSoundses;

    public List<Sound> Sounds;

	/// <summary>
	/// Stored in PlayerPrefs under MusicVolume, so the value is shared by every SoundConfig asset
	/// and reads 0 until set.
	/// </summary>
	public float MusicVolumeOn
	{
		get
		{
			return PlayerPrefs.GetFloat("MusicVolume", 0);
		}
		set
		{
			PlayerPrefs.SetFloat("MusicVolume", value);
		}
	}

	public float SfxVolumeOn
	{
		get
		{
			return PlayerPrefs.GetFloat("SfxVolume", 0);
		}
		set
		{
			PlayerPrefs.SetFloat("SfxVolume", value);
		}
	}
}

[Serializable]
public class Sound
{
    public string name;

    public AudioClip Clip;

    public SoundGroup Group;
    public bool IsLoop;
    /// <summary>
    /// Key in MusicManager's simple-sound lookup; a type used twice makes its Init throw.
    /// </summary>
    public SoundType SoundType;
}

[Serializable]
public class CharacterSounds
{
    public List<CharacterSoundState> Characters;
}

[Serializable]
public class CharacterSoundState
{
    public string name;
    public AudioClip Happy;
    public AudioClip Idle;
}

[Serializable]
public class UnitSounds
{
    public List<UnitSoundState> Characters;
}

[Serializable]
public class UnitSoundState
{
    public string name;
    public AudioClip Idle;
    public AudioClip Miss;
    public AudioClip Hit;
    public AudioClip Dead;
}
