using UnityEngine;

namespace Utilities
{
	public static class TextureScale
	{
		/// <summary>
		/// Resizes the texture in place, each new pixel blended from the four nearest source
		/// pixels.
		/// </summary>
		public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
		{
			var src = tex.GetPixels();
			int w = tex.width, h = tex.height;
			var dst = new Color[newWidth * newHeight];
			float ratioX = newWidth > 1 ? (w - 1f) / (newWidth - 1) : 0f;
			float ratioY = newHeight > 1 ? (h - 1f) / (newHeight - 1) : 0f;
			for (int y = 0; y < newHeight; y++)
			{
				int y0 = Mathf.FloorToInt(y * ratioY), y1 = Mathf.Min(y0 + 1, h - 1);
				float ty = y * ratioY - y0;
				for (int x = 0; x < newWidth; x++)
				{
					int x0 = Mathf.FloorToInt(x * ratioX), x1 = Mathf.Min(x0 + 1, w - 1);
					float tx = x * ratioX - x0;
					var bottom = Color.Lerp(src[y0 * w + x0], src[y0 * w + x1], tx);
					var top = Color.Lerp(src[y1 * w + x0], src[y1 * w + x1], tx);
					dst[y * newWidth + x] = Color.Lerp(bottom, top, ty);
				}
			}
			tex.Reinitialize(newWidth, newHeight);
			tex.SetPixels(dst);
			tex.Apply();
		}
	}
}
