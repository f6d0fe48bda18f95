/*
 * Plays random tracks from the playlist under Resources/Music and restores the Sound and Music
 * mixer levels from PlayerPrefs. Update starts NextTrack only when not in the editor, nothing is
 * playing, the listener is audible and no load is pending. NextTrack clears the pending handle
 * when it finishes. Losing focus sets listener volume to 0, which mutes output and stops new
 * tracks from starting.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using Random = UnityEngine.Random;

namespace Client
{
	/// <summary>
	/// Класс отвечает за музыку в игре
	/// </summary>
	public class Music : MonoBehaviour
	{
		[SerializeField]
		private string[] _playlist;
		[SerializeField]
		private AudioSource _musicAudioSource;
		[SerializeField]
		private AudioMixer _mixer;

		private Coroutine _retrievingMusicClip;

		private void Awake()
		{
			_mixer.SetFloat("Sound",ToDecibel(PlayerPrefs.GetFloat("Options:Sound",1f)));
			_mixer.SetFloat("Music",ToDecibel(PlayerPrefs.GetFloat("Options:Music",1f)));
		}

		private void Update()
		{
			if (!LevelLoader.CurrentParameters.IsEditor && !_musicAudioSource.isPlaying && AudioListener.volume > 0f && _retrievingMusicClip == null)
			{
				_retrievingMusicClip = StartCoroutine(NextTrack());
			}
		}

		private void OnApplicationFocus(bool hasFocus)
		{
			AudioListener.volume = hasFocus ? 1 : 0;
		}

		/// <summary>
		/// Coroutine, отвечающая за выбор нового трека
		/// </summary>
		/// <returns>Сама IE-корутина</returns>
		private IEnumerator NextTrack()
		{
			if (_musicAudioSource.clip)
			{
				// Releases the finished clip before the next one is loaded.
				Resources.UnloadAsset(_musicAudioSource.clip);
			}

			var request = Resources.LoadAsync<AudioClip>("Music/" + _playlist[Random.Range(0, _playlist.Length)]);
			yield return request;
			// Leaves two real-time seconds of silence between tracks.
			yield return new WaitForSecondsRealtime(2f);
			_musicAudioSource.clip = (AudioClip)request.asset;
			_musicAudioSource.Play();
			_retrievingMusicClip = null;
		}

		/// <summary>
		/// Computes 20·log10(v²), i.e. 40·log10(v): 1 gives 0 dB and 0.5 about -12 dB. A value of 0
		/// gives negative infinity, which is clamped to -80.
		/// </summary>
		public static float ToDecibel(float value)
		{
			var result = 20f * Mathf.Log10(value * value);
			if (float.IsInfinity(result))
			{
				result = -80f;
			}
			return result;
		}
	}
}
