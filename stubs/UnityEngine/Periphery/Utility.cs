// Stand-in for the Unity engine: geometry, system and clipboard helpers, worked out from the camera
// and transforms of the stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class GeometryUtility
    {
        // Left, right, bottom, top, near and far, each facing into the camera's view.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Vector3 Corner(float x, float y) => camera.ViewportPointToRay(new Vector3(x, y, 0f)).direction;
            Vector3 bl = Corner(0f, 0f), br = Corner(1f, 0f), tl = Corner(0f, 1f), tr = Corner(1f, 1f);
            Vector3 origin = camera.transform.position, forward = camera.transform.forward;
            return new[]
            {
                new Plane(Vector3.Cross(tl, bl), origin),
                new Plane(Vector3.Cross(br, tr), origin),
                new Plane(Vector3.Cross(bl, br), origin),
                new Plane(Vector3.Cross(tr, tl), origin),
                new Plane(forward, origin + forward * camera.nearClipPlane),
                new Plane(-forward, origin + forward * camera.farClipPlane)
            };
        }

        // The box around the points; empty at the origin when there are none.
        internal static Bounds Around(IEnumerable<Vector3> points)
        {
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
            foreach (var p in points)
            {
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
            return min.x > max.x ? new Bounds(Vector3.zero, Vector3.zero) : new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public static class RectTransformUtility
    {
        // Without a camera the screen is the canvas plane itself (a screen-space overlay canvas).
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            var ray = cam == null ? new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward) : cam.ScreenPointToRay(screenPoint);
            if (!new Plane(rect.rotation * Vector3.back, rect.position).Raycast(ray, out float enter)) return false;
            localPoint = rect.InverseTransformPoint(ray.GetPoint(enter));
            return true;
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? worldPoint : cam.WorldToScreenPoint(worldPoint);

        // Points are moved to whole pixels only on pixel-perfect canvases, which none is here.
        public static Vector2 PixelAdjustPoint(Vector2 point, Transform elementTransform, Canvas canvas) => point;

        // The box in root's space around the corners of child and every RectTransform below it.
        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            return GeometryUtility.Around(child.GetComponentsInChildren<RectTransform>().SelectMany(rect =>
            {
                var corners = new Vector3[4];
                rect.GetWorldCorners(corners);
                return corners.Select(corner => root.InverseTransformPoint(corner));
            }));
        }
    }

    public static class SystemInfo
    {
        public static string operatingSystem => RuntimeInformation.OSDescription;
    }

    public static class GUIUtility
    {
        // The clipboard.
        public static string systemCopyBuffer { get; set; }
    }

    public class TextEditor
    {
        public string text { get; set; } = "";

        // The whole text is always selected here, so Copy puts all of it on the clipboard.
        public void SelectAll() { }
        public void Copy() => GUIUtility.systemCopyBuffer = text;
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    // Nothing is sent anywhere; every event is accepted.
    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) => AnalyticsResult.Ok;
    }

    public static class AnalyticsEvent
    {
        public static AnalyticsResult LevelStart(string levelName, IDictionary<string, object> eventData = null) => AnalyticsResult.Ok;
        public static AnalyticsResult LevelComplete(string levelName, IDictionary<string, object> eventData = null) => AnalyticsResult.Ok;
        public static AnalyticsResult LevelFail(string levelName, IDictionary<string, object> eventData = null) => AnalyticsResult.Ok;
        public static AnalyticsResult LevelQuit(string levelName, IDictionary<string, object> eventData = null) => AnalyticsResult.Ok;
        public static AnalyticsResult TutorialStart(string tutorialId = null, IDictionary<string, object> eventData = null) => AnalyticsResult.Ok;
        public static AnalyticsResult TutorialStep(int stepIndex, string tutorialId = null, IDictionary<string, object> eventData = null) => AnalyticsResult.Ok;
        public static AnalyticsResult TutorialComplete(string tutorialId = null, IDictionary<string, object> eventData = null) => AnalyticsResult.Ok;
        public static AnalyticsResult TutorialSkip(string tutorialId = null, IDictionary<string, object> eventData = null) => AnalyticsResult.Ok;
    }
}

namespace UnityEngine.Video
{
    // Nothing is decoded: a video counts as prepared once it is played.
    public class VideoPlayer : Behaviour
    {
        public bool isPrepared { get; private set; }
        public double time { get; set; }

        public void Play() => isPrepared = true;
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert { }
}
