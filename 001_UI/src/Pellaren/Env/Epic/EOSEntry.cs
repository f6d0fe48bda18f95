/*
 * Keeps the entry scene up until login ends, then loads MainMenu. A successful LoggedIn downloads
 * a data file, passes it to EpicDataHolder.Init and moves on. A failed login moves on at once, and
 * Update forces the move after 15 seconds in the scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Pellaren.Env.Epic
{
    public class EOSEntry : MonoBehaviour
    {
        private bool _moved;

        void Start()
        {
            _moved = false;

            // Reading Instance creates the manager, which starts the login; the menu opens from
            // the login handler or from the timeout in Update.
            EosManager.Instance.LoggedIn += OnInstanceOnLoggedIn;
        }

        private void OnInstanceOnLoggedIn(bool success)
        {
            if (!success)
            {
                MoveNext();
                return;
            }

            EosManager.Instance.DownloadFile("train-valley-2-data.txt", data =>
            {
                if (data != null)
                {
                    // A download that is null or fails to parse is skipped, and the menu still
                    // loads.
                    try
                    {
                        Pellaren.DataHolder.Epic.EpicDataHolder.Init(data);
                        Debug.Log("EOS Save downloaded");
                    }
                    catch
                    {
                    }
                }


                MoveNext();
            });
        }

        private void MoveNext()
        {
            EosManager.Instance.LoggedIn -= OnInstanceOnLoggedIn;
            // Update calls this every frame once past 15 seconds, so the flag turns the repeats
            // into no-ops.
            if (_moved)
            {
                return;
            }

            if (SceneManager.GetActiveScene().name == "EOSEntry")
            {
                SceneManager.LoadScene("MainMenu");
                _moved = true;
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (Time.timeSinceLevelLoad > 15f)
            {
                MoveNext();
            }
        }
    }
}
