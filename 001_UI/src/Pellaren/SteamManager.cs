using Steamworks;
using UnityEngine;

/// <summary>
/// Single persistent component that starts the Steam client API, pumps its callbacks every frame
/// and shuts it down. The first read of Initialized creates it, so the Steam classes that check it
/// in their constructors find the API already up and register their callbacks.
/// </summary>
[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{
	private static SteamManager _instance;
	private static bool _initialized;

	/// <summary>
	/// Set on quit so a late read during teardown does not start Steam again.
	/// </summary>
	private static bool _quitting;

	public static bool Initialized
	{
		get
		{
			if (_instance == null && !_quitting)
			{
				_instance = new GameObject("SteamManager").AddComponent<SteamManager>();
				DontDestroyOnLoad(_instance.gameObject);
				_initialized = SteamAPI.Init();
				if (!_initialized)
				{
					Debug.LogError("SteamAPI.Init() failed: Steam features are off.");
				}
			}
			return _initialized;
		}
	}

	private void Update()
	{
		// Call results and callbacks are delivered only from here.
		if (_initialized)
		{
			SteamAPI.RunCallbacks();
		}
	}

	private void OnApplicationQuit()
	{
		_quitting = true;
	}

	private void OnDestroy()
	{
		if (_instance != this)
		{
			return;
		}
		_instance = null;
		if (_initialized)
		{
			_initialized = false;
			SteamAPI.Shutdown();
		}
	}
}
