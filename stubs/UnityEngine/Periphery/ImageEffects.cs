// Stand-in for Unity's standard-assets image effects: components that the camera settings switch on
// and off; nothing is drawn.
namespace UnityStandardAssets.ImageEffects
{
    public class Antialiasing : UnityEngine.MonoBehaviour { }
    public class ScreenSpaceAmbientObscurance : UnityEngine.MonoBehaviour { }
}
