/*
 * Holds the game prefabs in a component that registers itself as the static instance in Awake and
 * survives scene loads. Check loads the "Prefabs" scene additively when no instance exists yet and
 * returns false. Prefabs reads through the instance, so it throws until Awake has run. Outside the
 * editor, quitting kills the process.
 */
using System.Diagnostics;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Client
{
	/// <summary>
	/// Класс, хранящий прэфабы сценки, в которыйх больше нет надобности.
	/// Этот класс сам отвечает за свое существование
	/// </summary>
	[DisallowMultipleComponent]
	public sealed class PrefabsHolder : MonoBehaviour
	{
		[SerializeField]
		private Prefabs.GamePrefabs _prefabs;
		public static bool Instantinated => _instantinated;

		public static Prefabs.GamePrefabs Prefabs => _instance._prefabs;

		private static PrefabsHolder _instance;
		private static bool _instantinated;
		private void Awake()
		{
			_instance = this;
			_instantinated = true;
			DontDestroyOnLoad(gameObject);
		}

		public static bool Check()
		{
			if (!_instantinated)
			{
				// The additive load finishes later, so callers must call Check again before using
				// Prefabs.
				SceneManager.LoadScene("Prefabs", LoadSceneMode.Additive);
				return false;
			}
			return true;
		}

		public Prefabs.GamePrefabs InstancePrefabs => _prefabs;

		private void OnApplicationQuit()
		{
			if (!Application.isEditor)
				Process.GetCurrentProcess().Kill();
		}
	}
}
