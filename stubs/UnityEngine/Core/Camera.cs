// Stand-in for the Unity engine (UnityEngine): Camera, with a perspective projection built from its Transform,
// fieldOfView, aspect and the screen size. Nothing is drawn.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float? _aspect;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public RenderTexture targetTexture { get; set; }
        public float aspect { get => _aspect ?? (float)Screen.width / Screen.height; set => _aspect = value; }
        public void Render() { }

        // The first enabled camera tagged MainCamera, or else the first enabled one.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Object o in Engine.Find(typeof(Camera), false))
                {
                    var c = (Camera)o;
                    if (!c.enabled) continue;
                    if (c.gameObject.tag == "MainCamera") return c;
                    first ??= c;
                }
                return first;
            }
        }

        float TanHalf => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        // Screen pixels (x, y) and distance along the view direction (z).
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = v.z * TanHalf, w = h * aspect;
            return new Vector3((v.x / w + 1f) * 0.5f * Screen.width, (v.y / h + 1f) * 0.5f * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float h = position.z * TanHalf, w = h * aspect;
            var v = new Vector3((position.x / Screen.width * 2f - 1f) * w, (position.y / Screen.height * 2f - 1f) * h, position.z);
            return transform.position + transform.rotation * v;
        }

        // From the near plane through the given viewport point (0..1 on both axes).
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 p = ScreenToWorldPoint(new Vector3(position.x * Screen.width, position.y * Screen.height, nearClipPlane));
            return new Ray(p, p - transform.position);
        }

        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(new Vector3(position.x / Screen.width, position.y / Screen.height, 0f));
    }
}
