/*
 * Switches the game into a level: LoadGame disposes a previous saved level that is being replaced,
 * stores the new parameters in shared static state, logs a level-start analytics event outside the
 * editor, then loads a fetch scene for workshop levels or the loader scene otherwise. The loader
 * scene's component then reloads the Editor scene, makes it active, unloads other loaded scenes
 * and finally unloads itself.
 */
using Menu;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

namespace Client
{
    public class LevelLoader : MonoBehaviour
    {
        public const string BundleWorkshop = "ws";

        /// <summary>
        /// Editing means editor mode that is not in preview.
        /// </summary>
        public static bool IsEditing => CurrentParameters.IsEditor && !CurrentParameters.IsPreview;

        /// <summary>
        /// True when the current workshop id appears in PromoBanner.PromoLevels.
        /// </summary>
        public static bool IsLPT => System.Array.IndexOf(PromoBanner.PromoLevels, CurrentParameters.WorkshopId) != -1;

        public static GameRunParameters CurrentParameters;

        public static void LoadGame(GameRunParameters parameters)
        {
            foreach (Music music in FindObjectsOfType<Music>())
            {
                Destroy(music.gameObject);
            }

            // Disposal is skipped when the same saved level is passed in again, so a reused level
            // stays usable.
            if (LevelLoader.CurrentParameters.SavedLevel != null
                && LevelLoader.CurrentParameters.SavedLevel != parameters.SavedLevel)
            {
                LevelLoader.CurrentParameters.SavedLevel.Dispose();
            }

            CurrentParameters = parameters;

            if (!parameters.IsEditor)
            {
                AnalyticsEvent.LevelStart(parameters.AnalyticsName, new Dictionary<string, object> { { "workshop", LevelLoader.CurrentParameters.WorkshopId } });
            }

            // A nonzero workshop id outside the editor goes through WorkshopFetcher; id 0 or
            // editor mode loads directly.
            if (parameters.WorkshopId != 0 && !LevelLoader.CurrentParameters.IsEditor)
            {
                SceneManager.LoadScene("WorkshopFetcher");
            }
            else
            {
                SceneManager.LoadScene("LevelLoader");
            }
        }

        public static void LoadLevelSelector()
        {
            SceneManager.LoadScene("LevelSelector");
        }

        public static void LoadWorkshop()
        {
            MainManu.ShowWorkshop = true;
            SceneManager.LoadScene("MainMenu");
        }

        private void Start()
        {
            StartCoroutine(Load());
        }

        private IEnumerator Load()
        {
            Scene editorScene = SceneManager.GetSceneByName("Editor");
            // An already loaded Editor scene is unloaded first so a fresh instance is loaded.
            if (editorScene.isLoaded)
            {
                yield return SceneManager.UnloadSceneAsync(editorScene);
            }
            yield return SceneManager.LoadSceneAsync("Editor");
            
            // Made active so objects created afterwards belong to the Editor scene.
            SceneManager.SetActiveScene(SceneManager.GetSceneByName("Editor"));
            
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                var scene = SceneManager.GetSceneAt(i);
                if (scene.isLoaded && scene.name != "Editor" && scene.name != "LevelLoader")
                {
                    yield return SceneManager.UnloadSceneAsync(scene);
                }
            }

            // Not awaited: this unloads the scene holding this component, so nothing runs after
            // it.
            SceneManager.UnloadSceneAsync(SceneManager.GetSceneByName("LevelLoader"));
        }
    }
}
