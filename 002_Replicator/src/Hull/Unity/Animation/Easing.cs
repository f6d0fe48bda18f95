using System;

namespace Hull.Unity.Animation
{
    /// <summary>Easing curves that map 0..1 onto 0..1, with 0 and 1 kept exact.</summary>
    public static class Easing
    {
        public static float CubicEaseIn(float t)
        {
            return t * t * t;
        }

        public static float CubicEaseOut(float t)
        {
            t -= 1f;
            return t * t * t + 1f;
        }

        public static float ExpoEaseIn(float t)
        {
            return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1f));
        }

        public static float ExpoEaseOut(float t)
        {
            return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
        }

        public static float ExpoEaseInOut(float t)
        {
            if (t <= 0f || t >= 1f)
                return t <= 0f ? 0f : 1f;
            return t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 1f - 0.5f * (float)Math.Pow(2, -20 * t + 10);
        }
    }
}
