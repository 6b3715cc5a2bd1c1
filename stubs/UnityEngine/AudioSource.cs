// Stand-in for the game engine: not the engine itself. Nothing is heard: a source keeps what is set
// on it and plays its clip for the clip's length in real time (a blank clip ends at once), or for
// ever when looping.
namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		bool m_Playing;
		float m_StartTime;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public float panStereo { get; set; }
		public float spatialBlend { get; set; }
		public bool loop { get; set; }

		public void Play()
		{
			m_Playing = clip != null;
			m_StartTime = Time.unscaledTime;
		}

		public bool isPlaying
		{
			get { return m_Playing && clip != null && (loop || Elapsed < clip.length); }
		}

		/// <summary>The playback position in seconds.</summary>
		public float time
		{
			get
			{
				if (!isPlaying || clip.length <= 0f) return 0f;
				return loop ? Elapsed % clip.length : Elapsed;
			}
		}

		float Elapsed { get { return (Time.unscaledTime - m_StartTime) * pitch; } }
	}

	public sealed class AudioClip : Object
	{
		internal AudioClip(string name)
		{
			this.name = name;
		}

		/// <summary>In seconds; a blank clip is empty.</summary>
		public float length { get; internal set; }
	}
}
