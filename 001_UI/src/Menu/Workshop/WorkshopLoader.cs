/*
 * Loops a simple loading animation over the children of this object. Every 0.1 seconds of real
 * time one hidden child is activated, and once five or more are visible all children are hidden so
 * the cycle starts again. Enabling runs three steps at once so the animation starts partly filled.
 */
using System.Collections;
using System.Collections.Generic;
using Hull.Extensions;
using UnityEngine;

namespace Menu.Workshop
{
    public class WorkshopLoader : MonoBehaviour
    {
        private void OnEnable()
        {
            for (int i = 0; i < 3; i++)
            {
                Step();
            }

            StartCoroutine(Animation());
        }

        private IEnumerator Animation()
        {
            // Skips a frame, since OnEnable has already advanced three steps.
            yield return null;

            while (true)
            {
                Step();

                // Realtime waiting keeps the animation running while the time scale is zero.
                yield return new WaitForSecondsRealtime(.1f);
            }
        }

        private void Step()
        {
            List<GameObject> hiddenBoards = new List<GameObject>();

            hiddenBoards.Clear();

            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf)
                {
                    hiddenBoards.Add(child.gameObject);
                }
            }

            // The condition holds while fewer than five children are active; for example, with
            // eight children and six hidden, 6+5>8 activates one more.
            if (hiddenBoards.Count + 5 > transform.childCount)
            {
                hiddenBoards.Shuffle().At(0).gameObject.SetActive(true);
            }
            else
            {
                foreach (Transform child in transform)
                {
                    child.gameObject.SetActive(false);
                }
            }
        }
    }
}
