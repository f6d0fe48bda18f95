/*
 * Scrolls a credits list upward and fades the canvas. On enable it builds header and name entries
 * from localized keys, then after ten seconds tweens the canvas alpha over ten more; a click or
 * Escape loads the level selector.
 */
using System.Collections;
using Hull.Unity.Animation;
using Hull.Unity.Pooling;
using UnityEngine;
using UnityEngine.SceneManagement;

// ReSharper disable once CheckNamespace
namespace UI.ViewControllers
{
    public class CreditsVC : MonoBehaviour
    {
        [SerializeField] private CanvasGroup _canvas;
        [SerializeField] private RectTransform _creditsTransform;
        [SerializeField] private Localized _headerPrefab;
        [SerializeField] private Localized _namePrefab;

        private const int LinesCount = 20;

        private void OnEnable()
        {
            StartCoroutine(PlayCredits());
        }

        IEnumerator PlayCredits()
        {
            var i = 0;
            // i advances twice per pass, so 20 lines make 10 header/name pairs with keys Credits0
            // to Credits19.
            while (i < LinesCount)
            {
                var header = _headerPrefab.Instantiate();
                header.transform.SetParent(_creditsTransform, false);
                header.SetKey(string.Format("Credits{0}", i++));

                var name = _namePrefab.Instantiate();
                name.transform.SetParent(_creditsTransform, false);
                name.SetKey(string.Format("Credits{0}", i++));
            }

            yield return new WaitForSeconds(10);
            yield return new Tweener(10f, p => _canvas.alpha = p, null, false);
        }

        private void Update()
        {
            // Scaling by deltaTime moves the list 200 units per second regardless of frame rate.
            _creditsTransform.localPosition += Vector3.up * Time.deltaTime * 200f;
            if (Input.GetMouseButton(0) || Input.GetKey(KeyCode.Escape))
                SceneManager.LoadScene("LevelSelector");
        }
    }
}
