/*
 * Shows a city's quest badges on the productions layer. UpdateUI shows one badge per quest, up to
 * the number of backgrounds, and hides the rest. It writes a sprite or count text only when the
 * cached value changes. The first quest also drives the localized tooltip. Hovering fans the
 * badges out diagonally and fades in the hidden counts, and leaving tweens them back. In the level
 * editor, a click selects the city's level object.
 */
using System;
using Client;
using Client.Replicas;
using Hull.Unity.Animation;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Shared.Model;
using UI.Controllers.LevelEditor;
using World;

namespace UI.ViewControllers
{
	public class CityVC : MonoBehaviour,
		IPointerEnterHandler,
		IPointerExitHandler
	{
		[SerializeField] Text[] _questCounts = null;
		[SerializeField] Image[] _questIcons = null;
		[SerializeField] GameObject[] _questBackgrounds = null;
		[SerializeField] Tooltip _tooltip = null;
		[SerializeField] GameObject _outsideOfSafeAreaWarning = null;
		[SerializeField] CanvasGroup[] _hiddenQuestCounts = null;

		[HideInInspector] public string CityId;
		[HideInInspector] public World.LevelObject LevelObject;

		CityQuest _quest;
		/// <summary>
		/// These caches are sized for three badges, the same count the hover tweens loop over.
		/// </summary>
		ResourceType[] _resourceTypes = new ResourceType[3];
		int[] _counts = new int[3];
		Vector3[] _initialPositions = new Vector3[3];
		Coroutine _expandCoroutine;

		public Image CurrentQuestIcon => _questIcons[0];
		void OnEnable()
		{
			// Reparenting with worldPositionStays false, before reading localPosition, means the
			// recorded initial positions are layout positions under the productions layer.
			transform.SetParent(Client.Game.GameCanvasVC.ProductionsLayer, false);
			Localized.LocaleChanged += OnLocaleChange;
			for(int i = 0; i < _questBackgrounds.Length; i++)
				_initialPositions[i] = _questBackgrounds[i].transform.localPosition;
		}

		void OnDisable()
		{
			Localized.LocaleChanged -= OnLocaleChange;
		}

		void OnLocaleChange()
		{
			// The localization key is the resource type's name followed by "Res".
			string resType = Localized.Localize(_quest.ResourceType + "Res");
			_tooltip.SetParams(resType);
		}

		public void UpdateUI(CityModel cityModel)
		{
			for(int i = 0; i < _questBackgrounds.Length; i++)
			{
				if(i < cityModel.Quests.Count)
				{
					_questBackgrounds[i].SetActive(true);
					var quest = cityModel.Quests[i];

					if(i == 0)
					{
						_quest = quest;
						OnLocaleChange();
					}

					// Only changed types and counts are written, which avoids redundant sprite and
					// text updates on every call.
					if(_resourceTypes[i] != quest.ResourceType)
					{
						_resourceTypes[i] = quest.ResourceType;
						_questIcons[i].sprite = Client.PrefabsHolder.Prefabs.UI.ResourceIcons[(int)quest.ResourceType];
					}

					if(_counts[i] != quest.Count)
					{
						_counts[i] = quest.Count;
						_questCounts[i].text = quest.Count.ToString();
					}
				}
				else
				{
					_questBackgrounds[i].SetActive(false);
				}
			}
		}

		public void OnClick()
		{
			if(LevelLoader.IsEditing)
			{
				Client.Game.Runtime.LevelEditorRuntime.SelectedLevelObject = LevelObject;
			}
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			Vector3[] targetPositions = new Vector3[3];
			// Badge i moves i·60 along (1, 1.25), so badge 0 stays in place and badge 2 moves by
			// (120, 150, 0).
			Vector3 dir = new Vector3() { x = 1, y = 1.25f, z = 0 };
			for(int i = 0; i < 3; i++)
				targetPositions[i] = _initialPositions[i] + i * dir * 60;

			// Stopping the running tween keeps two coroutines from writing the same positions at
			// once.
			if(_expandCoroutine != null)
				StopCoroutine(_expandCoroutine);
			_expandCoroutine = StartCoroutine(new Tweener(0.25f, t =>
			{
				for(int i = 0; i < 3; i++)
					_questBackgrounds[i].transform.localPosition = Vector3.Lerp(_initialPositions[i], targetPositions[i], t);
				for(int i = 0; i < _hiddenQuestCounts.Length; i++)
					_hiddenQuestCounts[i].alpha = t;
			}, Easing.CubicEaseOut, true));
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			// The exit tween starts from the current positions, so an interrupted expand reverses
			// from wherever it stopped.
			Vector3[] targetPositions = new Vector3[3];
			for(int i = 0; i < 3; i++)
				targetPositions[i] = _questBackgrounds[i].transform.localPosition;

			if(_expandCoroutine != null)
				StopCoroutine(_expandCoroutine);
			_expandCoroutine = StartCoroutine(new Tweener(0.5f, t =>
			{
				for(int i = 0; i < 3; i++)
					_questBackgrounds[i].transform.localPosition = Vector3.Lerp(targetPositions[i], _initialPositions[i], t);
				for(int i = 0; i < _hiddenQuestCounts.Length; i++)
					_hiddenQuestCounts[i].alpha = 1 - t;
			}, Easing.CubicEaseIn, true));
		}

		public bool WarningVisible
		{
			get => _outsideOfSafeAreaWarning.activeSelf;
			// The warning appears only while the first badge is active, meaning the city has at
			// least one quest.
			set => _outsideOfSafeAreaWarning.SetActive(value && _questBackgrounds[0].activeSelf);
		}
	}
}
