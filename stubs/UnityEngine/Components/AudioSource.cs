// Stand-in for UnityEngine.AudioSource and UnityEngine.AudioClip (Unity engine): no sound is made; a
// source is playing from Play until its clip's length has passed (for ever when looping) or Stop.
using UnityEngine.Audio;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		[SerializeField] private float _length = 1f;

		public float length
		{
			get { return _length; }
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public bool playOnAwake = true;
		public AudioMixerGroup outputAudioMixerGroup;
		private float _playedFor = -1f;

		public bool isPlaying
		{
			get { return _playedFor >= 0f; }
		}

		public void Play()
		{
			_playedFor = clip != null ? 0f : -1f;
		}

		public void Stop()
		{
			_playedFor = -1f;
		}

		private void OnEnable()
		{
			if (playOnAwake)
			{
				Play();
			}
		}

		private void OnDisable()
		{
			Stop();
		}

		// Sound runs in real time, whatever Time.timeScale is.
		private void Update()
		{
			if (isPlaying && !loop && clip != null)
			{
				_playedFor += Time.unscaledDeltaTime;
				if (_playedFor >= clip.length)
				{
					Stop();
				}
			}
		}
	}
}
