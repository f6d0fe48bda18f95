/*
 * Renders level objects to textures in an isolated setup. PrepareScene saves the active
 * RenderTexture, disables enabled scene lights and adds a temporary camera and directional light.
 * CreatePreview frames and renders one object and reads the pixels back, and Cleanup restores the
 * saved state and destroys the temporaries. GeneratePreviews is a coroutine that fills a 128x128
 * cache keyed by PrefabId, while CreateWorkshopItemPreview renders one object at 896x504 at once.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Hull.Extensions;
using UnityEngine;
using World;

namespace Utilities.LevelEditor
{
	public static class LevelEditorPreviewGenerator
	{
		public static readonly Dictionary<string, Texture2D> Previews = new Dictionary<string, Texture2D>();

		public static IEnumerator GeneratePreviews(IEnumerable<LevelObject> levelObjects)
		{
			// Prefabs already in Previews are skipped rather than re-rendered.
			IEnumerable<LevelObject> toPreview = levelObjects.Filter(levelObject => !Previews.ContainsKey(levelObject.PrefabId));

			if (!toPreview.Empty())
			{
				int counter = 0;

				RenderTexture savedRenderTexture;
				IEnumerable<Light> savedLights;
				Light mainLight;
				Camera camera;

				PrepareScene(out savedRenderTexture, out savedLights, out camera, out mainLight);

				const int textureWidth = 128;
				const int textureHeight = 128;
				RenderTexture targetTexture = new RenderTexture(textureWidth, textureHeight, 24, RenderTextureFormat.ARGB32);

				foreach (LevelObject levelObject in toPreview)
				{
					// A temporary copy is placed far out at (10000,10000,10000) and destroyed
					// after rendering, which leaves the prefab untouched.
					GameObject instance = Object.Instantiate(levelObject.gameObject, Vector3.one * 10000, levelObject.transform.rotation);
					instance.SetActive(true);

					Previews[levelObject.PrefabId] = CreatePreview(instance, camera, targetTexture, textureWidth, textureHeight);

					instance.SetActive(false);
					Object.Destroy(instance);

					// Yields a frame after every third object, e.g. 7 objects yield after the 3rd
					// and 6th.
					if (++counter % 3 == 0)
					{
						yield return null;
					}
				}

				Object.Destroy(targetTexture);

				Cleanup(savedRenderTexture, savedLights, camera, mainLight);
			}
		}

		public static Texture2D CreateWorkshopItemPreview(GameObject gameObject)
		{
			RenderTexture savedRenderTexture;
			IEnumerable<Light> savedLights;
			Light mainLight;
			Camera camera;

			PrepareScene(out savedRenderTexture, out savedLights, out camera, out mainLight);

			const int textureWidth = 896;
			const int textureHeight = 504;
			RenderTexture targetTexture = new RenderTexture(textureWidth, textureHeight, 24, RenderTextureFormat.ARGB32);

			// The given object is rendered where it is, not copied.
			Texture2D texture = CreatePreview(gameObject, camera, targetTexture, textureWidth, textureHeight);

			Cleanup(savedRenderTexture, savedLights, camera, mainLight);

			return texture;
		}

		private static Texture2D CreatePreview(GameObject instance, Camera camera, RenderTexture targetTexture, int textureWidth, int textureHeight)
		{
			BoxCollider collider = instance.GetComponent<BoxCollider>();
			Vector3 position = instance.transform.position;

			// Without a BoxCollider, framing uses the larger of Width and Height: size 2 puts the
			// camera at +(1,3,2) from the object, looking at -(1,1,2).
			if (!collider)
			{
				LevelObject levelObject = instance.GetComponent<LevelObject>();

				int size = Mathf.Max(levelObject.Parameters.Width, levelObject.Parameters.Height);

				camera.transform.position = position + new Vector3(size * 0.5f, size * 1.5f, size);
				camera.transform.LookAt(position - new Vector3(size * 0.5f, size * 0.5f, size));
				camera.farClipPlane = size * 4;
			}
			else
			{
				// The collider's diagonal d scales the camera offset (0.5,1.5,1)·d and sets the
				// field of view to 2·atan(largest side / 2d): a unit cube gives d ≈ 1.73 and about
				// 32 degrees.
				float distance = Mathf.Sqrt(collider.size.x * collider.size.x + collider.size.y * collider.size.y + collider.size.z * collider.size.z);

				camera.transform.position = position + new Vector3(0.5f, 1.5f, 1f) * distance;
				camera.transform.LookAt(position);
				camera.fieldOfView = 2 * Mathf.Atan(Mathf.Max(collider.size.x, collider.size.y, collider.size.z) * 0.5f / distance) * Mathf.Rad2Deg;
				camera.nearClipPlane = 0.1f;
				camera.farClipPlane = distance * 4;
			}

			camera.targetTexture = targetTexture;

			// ReadPixels copies from the active RenderTexture, so the target must be active before
			// rendering and reading.
			RenderTexture.active = camera.targetTexture;

			camera.Render();

			Texture2D texture = new Texture2D(textureWidth, textureHeight);
			texture.ReadPixels(new Rect(0, 0, textureWidth, textureHeight), 0, 0);
			texture.Apply();

			return texture;
		}

		private static void PrepareScene(out RenderTexture savedRenderTexture, out IEnumerable<Light> savedLights, out Camera camera, out Light mainLight)
		{
			savedRenderTexture = RenderTexture.active;
			savedLights = Object.FindObjectsOfType<Light>().Filter(light => light.enabled);
			// Scene lights are switched off so only mainLight lights the object; Cleanup switches
			// the saved ones back on.
			savedLights.ForEach(light => light.enabled = false);

			camera = new GameObject().AddComponent<Camera>();
			camera.clearFlags = CameraClearFlags.SolidColor;
			camera.nearClipPlane = 0.001f;
			camera.backgroundColor = new Color32(73, 77, 81, 255);

			mainLight = new GameObject().AddComponent<Light>();
			mainLight.type = LightType.Directional;
			mainLight.color = new Color32(255, 244, 214, 255);
			mainLight.intensity = 1.25f;
			mainLight.shadows = LightShadows.None;
			mainLight.transform.LookAt(new Vector3(-1, -1, -1));
		}

		private static void Cleanup(RenderTexture savedRenderTexture, IEnumerable<Light> savedLights, Camera camera, Light mainLight)
		{
			RenderTexture.active = savedRenderTexture;
			savedLights.ForEach(light => light.enabled = true);

			Object.Destroy(camera.gameObject);
			Object.Destroy(mainLight.gameObject);
		}
	}
}
