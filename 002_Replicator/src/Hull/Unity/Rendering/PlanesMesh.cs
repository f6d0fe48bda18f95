using UnityEngine;

namespace Hull.Unity.Rendering
{
    /// <summary>
    /// The mesh of flat quads that highlights cells. Nothing is drawn without the engine, and the
    /// game sets nothing on it, so it holds no state here.
    /// </summary>
    public class PlanesMesh : MonoBehaviour
    {
    }
}
