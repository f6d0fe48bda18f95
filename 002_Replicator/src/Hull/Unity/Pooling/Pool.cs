using System.Collections.Generic;
using UnityEngine;

namespace Hull.Unity.Pooling
{
    /// <summary>
    /// Reuses game objects. Instantiate hands out an inactive instance of the same original left
    /// by Destroy, or clones the original, and activates it; the caller sets its parent. Destroy
    /// deactivates an instance made here and keeps it, under its parent, for the next Instantiate;
    /// other objects are destroyed. OnDisable and OnEnable run as the object is pooled and reused.
    /// </summary>
    public static class Pool
    {
        private static readonly Dictionary<GameObject, GameObject> Originals = new Dictionary<GameObject, GameObject>();
        private static readonly Dictionary<GameObject, List<GameObject>> Free = new Dictionary<GameObject, List<GameObject>>();

        public static T Instantiate<T>(this T original) where T : Object
        {
            var originalObject = GetGameObject(original);
            if (originalObject == null)
                return Object.Instantiate(original);

            List<GameObject> free;
            if (Free.TryGetValue(originalObject, out free))
            {
                while (free.Count > 0)
                {
                    var reused = free[free.Count - 1];
                    free.RemoveAt(free.Count - 1);
                    if (reused == null)
                    {
                        Originals.Remove(reused);
                        continue;
                    }
                    // Back without a parent, as a new clone is, so the caller's SetParent puts it last.
                    reused.transform.SetParent(null, false);
                    reused.SetActive(true);
                    return original is GameObject ? reused as T : reused.GetComponent(original.GetType()) as T;
                }
            }

            var clone = Object.Instantiate(original);
            var cloneObject = GetGameObject(clone);
            Originals[cloneObject] = originalObject;
            cloneObject.SetActive(true);
            return clone;
        }

        public static void Destroy<T>(this T obj) where T : Object
        {
            var gameObject = GetGameObject(obj);
            GameObject original;
            if (gameObject == null || !Originals.TryGetValue(gameObject, out original))
            {
                Object.Destroy(gameObject != null ? gameObject : obj);
                return;
            }

            List<GameObject> free;
            if (!Free.TryGetValue(original, out free))
                Free[original] = free = new List<GameObject>();
            if (free.Contains(gameObject))
                return;
            gameObject.SetActive(false);
            free.Add(gameObject);
        }

        private static GameObject GetGameObject(Object obj)
        {
            var component = obj as Component;
            return component != null ? component.gameObject : obj as GameObject;
        }
    }
}
