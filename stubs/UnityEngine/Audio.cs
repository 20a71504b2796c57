// Stand-in for the Unity engine's audio: clips with a length, sources that play a clip for its length
// in game time (nothing is heard), and the listener's master volume.
namespace UnityEngine {
	public partial class AudioClip : Object {
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
		/// <summary>Seconds.</summary>
		public float length { get; }
	}

	/// <summary>
	/// Play makes isPlaying true for the clip's length in game time (Time.time); a looping clip plays on
	/// until Stop, and time wraps with it. Disabling stops; enabling plays again when playOnAwake.
	/// </summary>
	public partial class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		public bool loop, playOnAwake = true;
		/// <summary>The clip PlayOneShot was last given and how many it played (they do not count in isPlaying, as in Unity).</summary>
		public AudioClip lastOneShot;
		public int oneShots;
		AudioClip playing;
		float startedAt;
		void OnEnable() { if (playOnAwake && clip != null) Play(); }
		void OnDisable() => Stop();
		public void Play() { playing = clip; startedAt = Time.time; }
		public void Stop() => playing = null;
		public bool isPlaying => playing != null && (loop || Time.time - startedAt < playing.length);
		public float time => !isPlaying ? 0 : loop && playing.length > 0 ? (Time.time - startedAt) % playing.length : Time.time - startedAt;
		public void PlayOneShot(AudioClip c) { lastOneShot = c; oneShots++; }
	}

	public partial class AudioListener : Behaviour {
		/// <summary>The master volume of every sound.</summary>
		public static float volume = 1;
	}
}
