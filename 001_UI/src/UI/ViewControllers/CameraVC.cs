/*
 * Drives a tilted perspective camera over the ground plane y = 0. UpdateFrustrum derives a fixed
 * rotation and a fully zoomed-out "head" position from the terrain width, records ground-plane
 * safe-area corners, and captures frustum planes at the head. It reruns in Awake, in OnEnable, on
 * terrain width or level name changes, and when the screen size changes. Each frame Update gathers
 * pan input from a right-button drag, screen edges, keys and gamepad, plus zoom input, and
 * UpdatePosition keeps the target inside those head planes. A cinematics mode replaces this with
 * motion along chained splines through random level objects, and EndgameMode makes the camera only
 * look at a target.
 */
using System;
using System.Collections.Generic;
using Client;
using Client.Replicas;
using Hull.Types;
using Hull.Unity.Animation;
using Hull.Unity.Types;
using Replicator.Implementation.Model;
using Replicator.Implementation.View;
using Replicator.Interface.View;
using Shared.Model;
using World;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI.ViewControllers
{
	[RequireComponent(typeof(Camera))]
	public sealed class CameraVC : TypedBindedComponent<TVModel, GeneralModel>
	{
		/// <summary>
		/// Assigned in Awake, so with several instances it holds the camera of the most recently
		/// awakened one.
		/// </summary>
		public static Camera Main { get; private set; }
		/// <summary>
		/// Ground-plane hits of viewport corners (0,0), (1,0), (1,1), (0,1), in that order. Every
		/// UpdateFrustrum(bool) call overwrites them, and the inner pass runs last, so after
		/// UpdateFrustrum() they describe the 16:9 area.
		/// </summary>
		public static readonly Vector3[] SafeAreaCorners = new Vector3[4];
		/// <summary>
		/// Same order as SafeAreaCorners, but the viewport is cut to 95% of its width and 92.5% of
		/// its height, keeping the bottom-left corner fixed.
		/// </summary>
		public static readonly Vector3[] SafeAreaCornersTrimmed = new Vector3[4];

		[SerializeField] LineRenderer _safeAreaRenderer = null;
		[SerializeField] LineRenderer _outerAreaRenderer = null;

		Transform _transform;
		/// <summary>
		/// Lowest world y that Zoom and UpdatePosition let the camera reach.
		/// </summary>
		float minHeight = 10;
		/// <summary>
		/// Pan axes on the ground: world x and z turned -45° about y, which matches the camera's
		/// yaw so that screen-right and screen-up map onto them.
		/// </summary>
		readonly Vector3 _right = Quaternion.AngleAxis(-45, Vector3.up) * Vector3.right;
		readonly Vector3 _up = Quaternion.AngleAxis(-45, Vector3.up) * Vector3.forward;

		PropertyView<TVModel, TerrainModel> _terrainPropertyView;
		Vector3 _startDragPoint;
		bool _invertZoom;
		bool _cameraMove;
		float _scrollSpeed;
		Vector3 _head;
		Vector3 _gameHead;
		Vector3 _targetPosition;
		Quaternion _targetRotation;
		Plane[] _originalFrustrumPlanes;
		/// <summary>
		/// Captured at the head position. UpdatePosition uses only the first four, which are left,
		/// right, bottom and top in Unity's plane order.
		/// </summary>
		Plane[] _frustrumPlanes;
		int _screenWidth, _screenHeight;

		/// <summary>
		/// A non-null _flightPath means cinematics mode is active. _flightT is the 0..1 progress
		/// along the current segment.
		/// </summary>
		BSpline3 _flightPath, _lookAtPath;
		float _flightT;
		List<LevelObjectReplica> _replicas;

		Transform _target;

		void Awake()
		{
			_transform = transform;

			// Main must be set before UpdateFrustrum, which reads its field of view and aspect.
			Main = GetComponent<Camera>();
			PropertyName = Client.Game.Model.GeneralModel.Name;
			_terrainPropertyView = new PropertyView<TVModel, TerrainModel>(PropertyChanged);
			UpdateFrustrum();
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			SettingsVC.OnSettingsChange += SettingsChanged;
			// Called once immediately so the options are loaded before the first Update, not only
			// after a later settings change.
			SettingsChanged();
			Client.Game.ModelObserver.AddPropertyView(Client.Game.Model.TerrainModel.Name, _terrainPropertyView);
			UpdateFrustrum();
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			SettingsVC.OnSettingsChange -= SettingsChanged;
			Client.Game.ModelObserver.RemovePropertyView(Client.Game.Model.TerrainModel.Name, _terrainPropertyView);
		}

		void SettingsChanged()
		{
			// Options are stored as ints where 1 means on. Zoom inversion defaults to off, edge
			// panning to on, and the speed multiplier to 1.
			_invertZoom = Client.PersistentData.GetInt("Options:InvertZoom", 0) == 1;
			_cameraMove = Client.PersistentData.GetInt("Options:CameraMove", 1) == 1;
			_scrollSpeed = Client.PersistentData.GetFloat("Options:ScrollSpeed", 1);
		}

		void PropertyChanged(TerrainModel property, TVModel model)
		{
			if(property.Width.IsChanged)
				UpdateFrustrum();
		}

		protected override void PropertyChanged(GeneralModel property, TVModel model)
		{
			if(property.LevelName.IsChanged)
				UpdateFrustrum();
		}

		/// <summary>
		/// Runs the outer 4:3 pass and then the inner 16:9 pass, so _head comes from the inner
		/// pass. _gameHead stores the head before the editor offset. In the editor the head moves
		/// back along the view by the full terrain width and a quarter width along -_right, so a
		/// width of 100 gives 100 and 25 units. LPT mode only moves it back by 7.5%. The frustum
		/// planes are then taken at the final head, which bounds all later panning.
		/// </summary>
		void UpdateFrustrum()
		{
			UpdateFrustrum(true);
			UpdateFrustrum(false);

			_gameHead = _head;

			float length = 0, width = 0;
			if(Client.LevelLoader.IsEditing)
			{
				width = 0.25f;
				length = 1;
			}
			else if(Client.LevelLoader.IsLPT)
			{
				length = 0.075f;
			}

			if(length > 0)
			{
				float worldSize = Client.Game.Model.TerrainModel.Width.V;
				_head -= _targetRotation * Vector3.forward * worldSize * length;
				_head -= _right * worldSize * width;
			}

			// The renderers are toggled only when their state differs from the editing flag.
			if(_safeAreaRenderer.gameObject.activeSelf != Client.LevelLoader.IsEditing)
				SafeAreaRendererActive = Client.LevelLoader.IsEditing;

			_targetPosition = _head;
			_transform.position = _targetPosition;
			_frustrumPlanes = GeometryUtility.CalculateFrustumPlanes(Main);
		}

		/// <summary>
		/// Sets the transform to a computed pose and briefly forces the camera aspect to 4:3 or
		/// 16:9, so the ground corners match that ratio. It then restores the real aspect and
		/// derives _head for it. The transform is left at camTilePos, so callers must reposition it
		/// afterward.
		/// </summary>
		void UpdateFrustrum(bool outer)
		{
			float worldSize = Client.Game.Model.TerrainModel.Width.V;
			float aspect = outer ? 4f / 3 : 16f / 9f;
			float halfFov = Main.fieldOfView * 0.5f;
			float angleFov = halfFov * aspect;
			// Yaw of -45° about y and a 60° pitch about x, so the camera looks diagonally down
			// across the map.
			_targetRotation = Quaternion.AngleAxis(-45f, Vector3.up) * Quaternion.AngleAxis(60, Vector3.right);

			// For example, a terrain width of 100 gives a distance of about 36.
			float distance = worldSize / 2.77777777f;
			Vector3 camDir = _targetRotation * Vector3.back;
			Plane plane = new Plane(Vector3.up, Vector3.zero);
			// The probe stands 100 units back from the terrain centre. Its two rays, tilted
			// ±halfFov about _right, and its centre ray hit the ground. lineRatio is the distance
			// from the first hit to the centre hit divided by the full span between the two tilted
			// hits.
			Vector3 camPos = new Vector3(worldSize * 0.5f, 0, worldSize * 0.5f) + camDir * 100f;
			Ray rayLeft = new Ray(camPos, Quaternion.AngleAxis(-halfFov, _right) * -camDir);
			Ray rayRight = new Ray(camPos, Quaternion.AngleAxis(halfFov, _right) * -camDir);
			Ray rayCenter = new Ray(camPos, -camDir);
			float hit1, hit2, hit3;
			plane.Raycast(rayLeft, out hit1);
			plane.Raycast(rayRight, out hit2);
			plane.Raycast(rayCenter, out hit3);
			Vector3 pointLeft = rayLeft.GetPoint(hit1);
			Vector3 pointRight = rayRight.GetPoint(hit2);
			Vector3 pointCenter = rayCenter.GetPoint(hit3);
			float lineRatio = (pointLeft - pointCenter).magnitude / (pointLeft - pointRight).magnitude;

			// This equals distance·√2. A distance of 36 gives about 50.9, and halfMapHeight is
			// that value times 16/9, about 90.5.
			float halfMapWidth = Mathf.Sqrt(2 * distance * distance);
			float halfMapHeight = halfMapWidth * (16f / 9f);
			Vector3 rowRun = Quaternion.AngleAxis(-45, Vector3.up) * Vector3.right;
			Vector3 columnRun = Vector3.Cross(-camDir, rowRun);
			Vector3 tilePoint = new Vector3(0, 0, distance) + rowRun * halfMapHeight * 0.5f - columnRun * halfMapWidth * lineRatio;
			// Backs away along the view until half of halfMapHeight fills angleFov: offset =
			// (halfMapHeight/2) / tan(angleFov).
			Vector3 camTilePos = tilePoint + camDir * halfMapHeight * 0.5f / Mathf.Tan(Mathf.Deg2Rad * angleFov);

			_transform.rotation = _targetRotation;
			_transform.position = camTilePos;
			// Saves the real aspect so that the forced ratio used for the corner raycasts does not
			// persist.
			float aspect3 = Main.aspect;
			Main.aspect = aspect;
			plane.Raycast(Main.ViewportPointToRay(new Vector2(0, 0)), out hit1);
			SafeAreaCorners[0] = Main.ViewportPointToRay(new Vector2(0, 0)).GetPoint(hit1);
			plane.Raycast(Main.ViewportPointToRay(new Vector2(1, 0)), out hit1);
			SafeAreaCorners[1] = Main.ViewportPointToRay(new Vector2(1, 0)).GetPoint(hit1);
			plane.Raycast(Main.ViewportPointToRay(new Vector2(1, 1)), out hit1);
			SafeAreaCorners[2] = Main.ViewportPointToRay(new Vector2(1, 1)).GetPoint(hit1);
			plane.Raycast(Main.ViewportPointToRay(new Vector2(0, 1)), out hit1);
			SafeAreaCorners[3] = Main.ViewportPointToRay(new Vector2(0, 1)).GetPoint(hit1);

			plane.Raycast(Main.ViewportPointToRay(new Vector2(0, 0)), out hit1);
			SafeAreaCornersTrimmed[0] = Main.ViewportPointToRay(new Vector2(0, 0)).GetPoint(hit1);
			plane.Raycast(Main.ViewportPointToRay(new Vector2(0.95f, 0)), out hit1);
			SafeAreaCornersTrimmed[1] = Main.ViewportPointToRay(new Vector2(0.95f, 0)).GetPoint(hit1);
			plane.Raycast(Main.ViewportPointToRay(new Vector2(0.95f, 0.925f)), out hit1);
			SafeAreaCornersTrimmed[2] = Main.ViewportPointToRay(new Vector2(0.95f, 0.925f)).GetPoint(hit1);
			plane.Raycast(Main.ViewportPointToRay(new Vector2(0, 0.925f)), out hit1);
			SafeAreaCornersTrimmed[3] = Main.ViewportPointToRay(new Vector2(0, 0.925f)).GetPoint(hit1);

			Main.aspect = aspect3;
			if(outer)
			{
				_outerAreaRenderer.SetPositions(SafeAreaCorners);
				_outerAreaRenderer.positionCount = 4;
			}
			else
			{
				_safeAreaRenderer.SetPositions(SafeAreaCorners);
				_safeAreaRenderer.positionCount = 4;
			}

			// If the screen is wider than the pass ratio, the head fits halfMapWidth against the
			// vertical half-FOV. Otherwise it fits halfMapHeight against the half-FOV scaled by
			// the aspect.
			if(Main.aspect > aspect)
				_head = tilePoint + camDir * halfMapWidth * 0.5f / Mathf.Tan(Mathf.Deg2Rad * Main.fieldOfView * 0.5f);
			else
				_head = tilePoint + camDir * halfMapHeight * 0.5f / Mathf.Tan(Mathf.Deg2Rad * Main.fieldOfView * Main.aspect * 0.5f);
		}

		public void OnScroll(BaseEventData eventData)
		{
			PointerEventData data = (PointerEventData)eventData;
			// The wheel delta is multiplied by 4 world units per notch.
			Zoom(data.scrollDelta.y * 4, Input.mousePosition);
		}

		/// <summary>
		/// Moves the target toward the ground point under targetPosition by zoomDelta units; a
		/// negative value moves away. Holding Alt scales the step by 0.1. The invert-zoom setting
		/// and macOS each flip the sign unless ignorePlatformReverse is set. If the ray misses the
		/// ground, nothing changes.
		/// </summary>
		void Zoom(float zoomDelta, Vector3 targetPosition, bool ignorePlatformReverse = false)
		{
			float shiftMul = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt) ? 0.1f : 1;
			zoomDelta *= shiftMul;
			if(!ignorePlatformReverse && _invertZoom)
				zoomDelta = -zoomDelta;

			if(!ignorePlatformReverse)
				if(Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
					zoomDelta = -zoomDelta;

			Plane plane = new Plane(Vector3.up, Vector3.zero);
			Ray ray = Main.ScreenPointToRay(targetPosition);

			if(plane.Raycast(ray, out float hit))
			{
				Vector3 hitPoint = ray.GetPoint(hit);
				Vector3 dir = (hitPoint - _targetPosition).normalized;
				Vector3 pos = _targetPosition + dir * zoomDelta;

				// Shortens the step so the height lands exactly on the limit. For example, at y =
				// 20 with a limit of 10, a step that would reach y = 5 is scaled by (20-10)/(20-5)
				// = 2/3.
				if(pos.y < minHeight)
					pos = _targetPosition + dir * zoomDelta * (_targetPosition.y - minHeight) / (_targetPosition.y - pos.y);

				// The same proportional shortening applies at the top, so zooming out stops at the
				// head height.
				if(pos.y > _head.y)
					pos = _targetPosition + dir * zoomDelta * (_head.y - _targetPosition.y) / (pos.y - _targetPosition.y);

				_targetPosition = pos;
			}
		}

		/// <summary>
		/// Clamps the height into [minHeight, head.y]. Below the head, it casts rays from the
		/// target along ±_right and ±_up against the four side planes. Each hit distance becomes a
		/// shift in that direction, rotated onto the same -45° axes. At head height the target
		/// snaps exactly onto the head.
		/// </summary>
		public void UpdatePosition()
		{
			_targetPosition.y = Mathf.Clamp(_targetPosition.y, minHeight, _head.y);
			if(_targetPosition.y < _head.y)
			{
				Vector3 hitDelta = Vector3.zero;
				if(_frustrumPlanes[0].Raycast(new Ray(_targetPosition, _right), out float hit))
					hitDelta.x += hit;

				if(_frustrumPlanes[1].Raycast(new Ray(_targetPosition, -_right), out hit))
					hitDelta.x -= hit;

				if(_frustrumPlanes[2].Raycast(new Ray(_targetPosition, _up), out hit))
					hitDelta.z += hit;

				if(_frustrumPlanes[3].Raycast(new Ray(_targetPosition, -_up), out hit))
					hitDelta.z -= hit;

				_targetPosition += Quaternion.AngleAxis(-45, Vector3.up) * hitDelta;
			}
			else
			{
				_targetPosition = _head;
			}

			_transform.rotation = _targetRotation;
			_transform.position = _targetPosition;
		}

		public void SetToInitialPosition()
		{
			_targetPosition = _gameHead;
			UpdatePosition();
		}

		public void Update()
		{
			// A resized window sets the aspect from the pixel size and recomputes every
			// head-dependent value.
			if(_screenWidth != Screen.width || _screenHeight != Screen.height)
			{
				_screenWidth = Screen.width;
				_screenHeight = Screen.height;
				Main.aspect = (float)_screenWidth / _screenHeight;
				UpdateFrustrum();
			}

			Vector3 moveDirection = Vector3.zero;

			// ScrollSpeed is target height divided by head height, so panning slows as the camera
			// zooms in; at half the head height the speed is 0.5.
			float speed = ScrollSpeed;
			int width = _screenWidth;
			int height = _screenHeight;

			if(Input.GetMouseButtonDown(1))
			{
				// The drag plane passes through the origin facing the camera. The start-to-current
				// delta turns into x and z movement.
				Plane plane = new Plane(-transform.forward, 0);
				Ray ray = Main.ScreenPointToRay(Input.mousePosition);
				plane.Raycast(ray, out float hit);
				_startDragPoint = ray.GetPoint(hit);
			}
			else if(Input.GetMouseButton(1))
			{
				Plane plane = new Plane(-transform.forward, 0);
				Ray ray = Main.ScreenPointToRay(Input.mousePosition);
				plane.Raycast(ray, out float hit);
				Vector3 dragPoint = ray.GetPoint(hit);
				Vector3 dragDelta = _startDragPoint - dragPoint;

				moveDirection.x += dragDelta.x;
				moveDirection.z += dragDelta.y;
			}
			else
			{
				// The edge margin is width/200 pixels, so 9.6 px at a width of 1920.
				float ms = width / 200f;
				float verticalMS = ms;

				float mouseX = Input.mousePosition.x;
				float mouseY = Input.mousePosition.y;
				if(!Hotkey.Suspend)
				{
					if(_cameraMove)
					{
						if(!Client.LevelLoader.CurrentParameters.IsEditor || Client.LevelLoader.CurrentParameters.IsPreview)
						{
							if(mouseX >= 0 && mouseX <= ms)
								moveDirection.x = -speed;
							else if(mouseX >= width - ms && mouseX <= width)
								moveDirection.x = speed;

							if(mouseY >= 0 && mouseY <= verticalMS)
								moveDirection.z = -speed;
							else if(mouseY >= height - verticalMS && mouseY <= height)
								moveDirection.z = speed;
						}
					}
				}

				if(!Client.LevelLoader.CurrentParameters.IsEditor || Client.LevelLoader.CurrentParameters.IsPreview || !UI.Controllers.LevelEditor.LevelEditorController.FocusGrabbed)
				{
					if(!Hotkey.Suspend)
					{
						float shiftMul = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt) ? 0.1f : 1;

						if(InputManager.GetKey("Left", KeyCode.LeftArrow, KeyCode.A))
							moveDirection.x -= speed * shiftMul;

						if(InputManager.GetKey("Right", KeyCode.RightArrow, KeyCode.D))
							moveDirection.x += speed * shiftMul;

						if(InputManager.GetKey("Up", KeyCode.UpArrow, KeyCode.W))
							moveDirection.z += speed * shiftMul;

						if(InputManager.GetKey("Down", KeyCode.DownArrow, KeyCode.S))
							moveDirection.z -= speed * shiftMul;

						var cameraMovement = UI.Gamepad.GamepadInfo.Player.GetAxis2D("HorizontalCamera", "VerticalCamera");
						moveDirection.x += cameraMovement.x;
						moveDirection.z += cameraMovement.y;
					}
				}
			}
			// Scaled by unscaled time × 60, so movement is about one step per frame at 60 fps and
			// ignores Time.timeScale.
			_targetPosition += moveDirection.x * _right * Time.unscaledDeltaTime * 60 * _scrollSpeed;
			_targetPosition += moveDirection.z * _up * Time.unscaledDeltaTime * 60 * _scrollSpeed;

			if(!Hotkey.Suspend)
			{
				if(InputManager.GetKey("ZoomIn", KeyCode.Equals))
				{
					Zoom(1, Input.mousePosition);
				}
				else if(InputManager.GetKey("ZoomOut", KeyCode.Minus))
				{
					Zoom(-1, Input.mousePosition);
				}

				if(UI.Gamepad.GamepadInfo.Player.GetButtonDown("Zoom"))
				{
					// At the head, the gamepad zoom goes in by a third of the terrain width toward
					// a DestroyMarkerVC's screen point, or the mouse if there is none. Below the
					// head it zooms out by 100 units, which the head clamp in Zoom limits.
					if(_head.y <= _targetPosition.y)
					{
						DestroyMarkerVC destroyMarker = FindObjectOfType<DestroyMarkerVC>();
						Vector3 target = Input.mousePosition;
						if(destroyMarker)
						{
							target = destroyMarker.transform.position;
							target = Client.Game.Camera.WorldToScreenPoint(target);
							target.z = 0;
						}
						Zoom(Client.Game.Model.TerrainModel.Width.V / 3, target, true);
					}
					else
					{
						Zoom(-100, Input.mousePosition, true);
					}
				}
			}

			// Right Alt with period toggles cinematics and hides the game canvas while it runs.
			// Left Alt with period toggles it and leaves the canvas alone.
			if(Input.GetKey(KeyCode.RightAlt) && Input.GetKeyUp(KeyCode.Period))
			{
				CinematicsMode(_flightPath == null);

				Client.Game.GameCanvasVC.GetComponent<Canvas>().enabled = _flightPath == null;
			}

			if(Input.GetKey(KeyCode.LeftAlt) && Input.GetKeyUp(KeyCode.Period))
				CinematicsMode(_flightPath == null);

			if(_flightPath != null)
			{
				_transform.position = _flightPath.GetPoint(_flightT * _flightPath.Length);
				transform.LookAt(_lookAtPath.GetPoint(_flightT * _lookAtPath.Length));
				// At 0.05 per second each segment lasts 20 seconds. On wrap, both paths are
				// extended from their previous segment's end.
				_flightT += 0.05f * Time.deltaTime;
				if(_flightT >= 1)
				{
					_flightT -= 1;
					_flightPath = GenSpline(_flightPath, true);
					_lookAtPath = GenSpline(_lookAtPath, false);
				}
			}
			else
			{
				// With an endgame target set, the camera only turns toward it, and UpdatePosition
				// is skipped.
				if(_target)
				{
					transform.LookAt(_target.position);
				}
				else
					UpdatePosition();
			}
		}

		/// <summary>
		/// Toggles according to whether _flightPath exists. On start it builds degenerate splines
		/// at the current position and at the ground point under the screen centre. GenSpline then
		/// chains the first real segment from them.
		/// </summary>
		public void CinematicsMode(bool enable)
		{
			if(_flightPath == null)
			{
				Vector3 pos = _transform.position;
				Plane plane = new Plane(Vector3.up, 0);
				Ray ray = Main.ScreenPointToRay(new Vector3(_screenWidth, _screenHeight, 0) * 0.5f);
				plane.Raycast(ray, out float hit);
				Vector3 lookPos = ray.GetPoint(hit);
				_flightT = 0;
				_flightPath = GenSpline(new BSpline3(pos, pos, pos, pos), true);
				_lookAtPath = GenSpline(new BSpline3(lookPos, lookPos, lookPos, lookPos), false);
			}
			else
			{
				_flightPath = null;
				_lookAtPath = null;
			}
		}

		public float ScrollSpeed
		{
			get
			{
				return _targetPosition.y / _head.y;
			}
		}

		/// <summary>
		/// Each new segment starts at prev.End. Its second point reflects prev.ControlPointB
		/// through that end, so the path keeps its direction across segments. Flight points average
		/// three random level objects and are raised 10 to 25 units. Look-at points use one object
		/// raised 1 unit.
		/// </summary>
		BSpline3 GenSpline(BSpline3 prev, bool flight)
		{
			return new BSpline3(prev.End, prev.End + (prev.End - prev.ControlPointB),
				(flight ? (InterestingPoint() + InterestingPoint() + InterestingPoint()) / 3f : InterestingPoint()) + (flight ? UnityEngine.Random.Range(10f, 25f) : 1f) * Vector3.up,
				(flight ? (InterestingPoint() + InterestingPoint() + InterestingPoint()) / 3f : InterestingPoint()) + (flight ? UnityEngine.Random.Range(10f, 25f) : 1f) * Vector3.up);
		}

		Vector3 InterestingPoint()
		{
			// The replica list is built on the first call and then reused for the rest of this
			// component's life.
			if(_replicas == null)
			{
				_replicas = new List<LevelObjectReplica>();
				var objects = Client.Game.ModelObserver.GetReplicaInstances<LevelObjectReplica>();
				while(objects.MoveNext())
					_replicas.Add((LevelObjectReplica)objects.Current);
			}

			int i = UnityEngine.Random.Range(0, _replicas.Count);
			return _replicas[i].LevelObject.transform.position;
		}

		public bool SafeAreaRendererActive
		{
			set
			{
				_safeAreaRenderer.gameObject.SetActive(value);
				_outerAreaRenderer.gameObject.SetActive(value);
			}
		}

		/// <summary>
		/// Treats cell X and Y as world x and z. For each edge in corner order, a positive 2D cross
		/// product counts as outside. For example, with r00 = (0,0) and r10 = (10,0), cell (5,-2)
		/// gives -(-2)·10 = 20 &gt; 0, which is outside. Cells lying exactly on an edge count as
		/// inside.
		/// </summary>
		public static bool IsCellOutsideSafeArea(Vector2I cell, bool trimmed)
		{
			var r = trimmed ? SafeAreaCornersTrimmed : SafeAreaCorners;
			Vector3 r00 = r[0];
			Vector3 r10 = r[1];
			Vector3 r11 = r[2];
			Vector3 r01 = r[3];

			if((cell.X - r00.x) * (r10.z - r00.z) - (cell.Y - r00.z) * (r10.x - r00.x) > 0)
				return true;
			if((cell.X - r10.x) * (r11.z - r10.z) - (cell.Y - r10.z) * (r11.x - r10.x) > 0)
				return true;
			if((cell.X - r11.x) * (r01.z - r11.z) - (cell.Y - r11.z) * (r01.x - r11.x) > 0)
				return true;
			if((cell.X - r01.x) * (r00.z - r01.z) - (cell.Y - r01.z) * (r00.x - r01.x) > 0)
				return true;
			return false;
		}

		public void EndgameMode(Transform target)
		{
			_target = target;
		}
	}
}
