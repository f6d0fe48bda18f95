/*
 * Lets the user publish or update the edited level on the workshop from a small form. Enabling the
 * panel fills its fields from the general model. Clicking publish writes the title and description
 * back to the model, then starts a coroutine. The coroutine hides the editor UI and warning
 * markers, resets the camera, and saves a screenshot PNG in the temporary cache. It then restores
 * the view and calls LevelPublisher, waiting on the _published flag that OnPublished sets before
 * it closes the panel and saves.
 */
using System.Collections;
using System.IO;
using Client;
using Hull.Extensions;
using Menu.Workshop;
using UI.Controllers.LevelEditor;
using UI.ViewControllers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utilities;

namespace UI.LevelEditor
{
	public class PublishLevelEditorVC : MonoBehaviour
	{
		[SerializeField]
		private InputField _title;
		
		[SerializeField]
		private InputField _description;

		[SerializeField]
		private WorkshopLoader _loader;
		
		[SerializeField]
		private LevelEditorController _controller;
		
		[SerializeField]
		private Text _publishPanelButtonText;
		
		/// <summary>
		/// Set by OnPublished on success or failure, and polled by TakeScreenshotAndPublish.
		/// </summary>
		private bool _published;

		private void OnEnable()
		{
			_title.text = Game.Model.GeneralModel.Title.V;
			// An unset title falls back to the level name.
			if (string.IsNullOrEmpty(_title.text))
			{
				_title.text = Game.Model.GeneralModel.LevelName.V;
			}
			_description.text = Game.Model.GeneralModel.Description.V;
			_loader.gameObject.SetActive(false);
			// A published file id of 0 means the level has not been published yet.
			_publishPanelButtonText.text = Game.Model.GeneralModel.PublishedFileId.V == 0ul ? "Publish" : "Update";
		}
		
		public void OnCancelClick()
		{
			gameObject.SetActive(false);
		}

		public void OnPublishClick()
		{
			if (Pellaren.Vendors.Workshop.Available)
			{
				Game.Model.BeginUpdate();
				Game.Model.GeneralModel.Title.V = _title.text;
				Game.Model.GeneralModel.Description.V = _description.text;
				
				Game.Model.EndUpdate();

				// The model is written first, so an empty title is still stored but nothing is
				// published.
				if (Game.Model.GeneralModel.Title.V != "")
				{
					_loader.gameObject.SetActive(true);
					// Run on Game.Instance so the coroutine keeps going after this panel's object
					// is deactivated near its end.
					Game.Instance.StartCoroutine(TakeScreenshotAndPublish());
				}
			}
		}

		private void OnPublished(ulong id, string error)
		{
			_published = true;
			// An id of 0 means the publish failed, and the model keeps its previous id and author.
			if (id == 0)
			{
				Debug.LogError(error);
				return;
			}
			
			Game.Model.BeginUpdate();
			Game.Model.GeneralModel.PublishedFileId.V = id;
			Game.Model.GeneralModel.AuthorSteamId.V = Pellaren.Vendors.Workshop.CurrentUserId;
			Game.Model.EndUpdate();
		}

		private IEnumerator TakeScreenshotAndPublish()
		{
			_published = false;
			
			Game.GameCanvasVC.LevelEdtitorCanvas.SetActive(false);
			// Wait one frame so the hidden canvas is absent from the rendered image.
			yield return null;

			Camera cam = Game.Camera;
			Vector3 pos = cam.transform.position;

			CameraVC cvc = cam.GetComponent<CameraVC>();
			cvc.SetToInitialPosition();
			cvc.SafeAreaRendererActive = false;
			
			foreach (var lorv in FindObjectsOfType<Client.Replicas.LevelObjectReplica>())
			{
				lorv.Update();
			}

			// Only markers that were visible are recorded, so only those are shown again
			// afterwards.
			var prodWarnings = FindObjectsOfType<ProductionVC>().Filter(p => p.WarningVisible);
			var cityWarnings = FindObjectsOfType<CityVC>().Filter(p => p.WarningVisible);
			
			foreach (var cvc2 in prodWarnings)
			{
				cvc2.WarningVisible = false;
			}
			foreach (var cvc2 in cityWarnings)
			{
				cvc2.WarningVisible = false;
			}

			// ReadPixels must run after rendering finishes to capture the full frame.
			yield return new WaitForEndOfFrame();

			int width = Screen.width;
			int height = Screen.height;
			Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
			tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
			tex.Apply();
			TextureScale.Bilinear(tex, 896, 504);

			byte[] bytes = tex.EncodeToPNG();
			Destroy(tex);
			File.WriteAllBytes(Application.temporaryCachePath + "/" + "screenshot.png", bytes);
			
			Game.GameCanvasVC.LevelEdtitorCanvas.SetActive(true);
			_loader.gameObject.SetActive(true);
			cam.transform.position = pos;
			cvc.UpdatePosition();
			foreach (var cvc2 in prodWarnings)
			{
				cvc2.WarningVisible = true;
			}
			foreach (var cvc2 in cityWarnings)
			{
				cvc2.WarningVisible = true;
			}
			cvc.SafeAreaRendererActive = true;

			yield return null;

			// Subscribe before publishing so the result is not missed, and unsubscribe afterwards
			// so later publishes don't run this handler twice.
			LevelPublisher.PublishResult += OnPublished;
			LevelPublisher.Publish(false);

			while (!_published)
			{
				yield return null;
			}
			LevelPublisher.PublishResult -= OnPublished;
			_loader.gameObject.SetActive(false);

			OnCancelClick();
			_controller.OnSaveClick();
		}
	}
}
