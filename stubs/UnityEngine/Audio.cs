// Stand-in for Unity's sound: AudioClip (a blank placeholder with a length), AudioSource, AudioMixer (nothing is heard).
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		[SerializeField] float m_Length = 1f;
		public float length => m_Length;
		/// <summary>A blank placeholder clip with a name and a length.</summary>
		public static AudioClip Create(string name, float length) => new AudioClip { name = name, m_Length = length };
	}

	public class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		[SerializeField] bool m_Loop, m_PlayOnAwake = true;
		[SerializeField] Audio.AudioMixerGroup m_Output;
		float m_startedAt = -1f;
		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
		public Audio.AudioMixerGroup outputAudioMixerGroup { get { return m_Output; } set { m_Output = value; } }
		public bool isPlaying => m_startedAt >= 0f && m_Clip != null && isActiveAndEnabled && (m_Loop || Time.time - m_startedAt < m_Clip.length);
		public void Play() { if (m_Clip != null) m_startedAt = Time.time; }
		public void Stop() { m_startedAt = -1f; }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> m_values = new Dictionary<string, float>();
		/// <summary>
		/// Any name is stored and true is returned; Unity's AudioMixer.SetFloat returns false when
		/// the name is not an exposed parameter.
		/// </summary>
		public bool SetFloat(string name, float value) { m_values[name] = value; return true; }
	}

	public class AudioMixerGroup : Object
	{
		[SerializeField] AudioMixer m_AudioMixer;
		public AudioMixer audioMixer { get { return m_AudioMixer; } set { m_AudioMixer = value; } }
	}
}
