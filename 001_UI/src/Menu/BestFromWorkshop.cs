/*
 * Shows up to three picked Workshop levels and starts one when it is clicked. On enable it
 * subscribes to Workshop events and draws from whatever objects are already known, then from a
 * cached copy on disk, and then asks for a fresh reload. Progress events redraw while few rows
 * exist. The finish event redraws and rewrites the cache, and the fail event hides both panels.
 * UpdateWorkshopBest recycles the pooled rows, filters the levels, sorts them with
 * FeaturedFirstComparer against the promo ids and keeps three. A click subscribes to the level if
 * needed before the level loads behind the blur.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Hull.Unity.Pooling;
using Menu.Workshop;
using UnityEngine;
using UnityEngine.UI;
using Pellaren.Workshop;
namespace Menu
{
	public class BestFromWorkshop : MonoBehaviour
	{
		[SerializeField]
		private GameObject _workshopFetchingPanel;

		[SerializeField]
		private Image _workshopFetchingProgress;

		[SerializeField]
		private GameObject _bestFromWorkshopPanel;

		[SerializeField]
		private WorkshopListItem _bestFromWorkshopTemplate;

		[SerializeField]
		private GameObject _loaderBlur;

		[SerializeField]
		private PromoBanner _promoBanner;

		/// <summary>
		/// Stored under Application.temporaryCachePath; written on each finished fetch and read on
		/// each enable.
		/// </summary>
		private const string cacheFileName = "workshop.json";

		private void OnEnable()
		{
			if (Pellaren.Vendors.Workshop.Available)
			{
				Pellaren.Vendors.Workshop.OnProgress += WorkshopOnProgress;
				Pellaren.Vendors.Workshop.OnFinish += WorkshopOnFinish;
				Pellaren.Vendors.Workshop.OnFail += WorkshopOnFail;
				if (Pellaren.Vendors.Workshop.WorkshopObjects.Any((IWorkshopObject o) => o.Tags.Contains("level")))
				{
					UpdateWorkshopBest(Pellaren.Vendors.Workshop.WorkshopObjects);
				}
				// Cache read errors are swallowed, so a missing or bad cache only means the list
				// waits for ReloadObjects.
				try
				{
					string path = Path.Combine(Application.temporaryCachePath, cacheFileName);
					if (File.Exists(path))
					{
						byte[] value = File.ReadAllBytes(path);
						Pellaren.Vendors.Workshop.LoadFromCache(value);
						UpdateWorkshopBest(Pellaren.Vendors.Workshop.WorkshopObjects);
					}
				}
				catch
				{
				}
				Pellaren.Vendors.Workshop.ReloadObjects();
				// Promo ids affect both the filter and the order, so the list is redrawn once the
				// banner has loaded them.
				_promoBanner.Loaded += PromoBannerOnLoaded;
			}
			else
			{
				_workshopFetchingPanel.SetActive(false);
				_bestFromWorkshopPanel.SetActive(false);
			}
		}
		/// <summary>
		/// Removing a handler that was never added has no effect, so this also runs unchanged when
		/// the Workshop was unavailable in OnEnable.
		/// </summary>
		protected void OnDisable()
		{
			Pellaren.Vendors.Workshop.OnProgress -= WorkshopOnProgress;
			Pellaren.Vendors.Workshop.OnFinish -= WorkshopOnFinish;
			Pellaren.Vendors.Workshop.OnFail -= WorkshopOnFail;
			_promoBanner.Loaded -= PromoBannerOnLoaded;
		}

		private void WorkshopOnFail(string error)
		{
			_workshopFetchingPanel.SetActive(false);
			_bestFromWorkshopPanel.SetActive(false);
		}

		private void WorkshopOnFinish()
		{
			_workshopFetchingPanel.SetActive(false);
			UpdateWorkshopBest(Pellaren.Vendors.Workshop.WorkshopObjects);
			try
			{
				File.WriteAllBytes(Path.Combine(Application.temporaryCachePath, cacheFileName), Pellaren.Vendors.Workshop.GetObjectsCache());
			}
			catch
			{
			}
		}

		private void PromoBannerOnLoaded()
		{
			UpdateWorkshopBest(Pellaren.Vendors.Workshop.WorkshopObjects);
		}

		private void WorkshopOnProgress(float progress, IEnumerable<IWorkshopObject> levels)
		{
			_workshopFetchingProgress.fillAmount = progress;
			// The child count includes the template itself, so progress redraws stop once the
			// template and two rows are present.
			if (_bestFromWorkshopTemplate.transform.parent.childCount < 3)
			{
				UpdateWorkshopBest(levels);
			}
		}

		private void UpdateWorkshopBest(IEnumerable<IWorkshopObject> levels)
		{
			Transform container = _bestFromWorkshopTemplate.transform.parent;
			// Everything except the template goes back to the pool; iterating backwards keeps the
			// indices valid while rows are removed.
			for (int i = container.childCount - 1; i >= 0; i--)
			{
				Transform child = container.GetChild(i);
				if (_bestFromWorkshopTemplate.transform != child)
				{
					Pool.Destroy(child);
				}
			}
			ulong[] promoLevels = PromoBanner.PromoLevels.ToArray();
			// Keeps levels tagged "level" whose user score time equals 59999, plus any promo
			// level, puts promo ids first via the comparer and takes the top three.
			foreach (IWorkshopObject item in (from l in levels
				where l.Tags.Contains("level") && (l.UserScore.Result.Time == 59999 || promoLevels.Contains(l.Id))
				select l).OrderBy((IWorkshopObject l) => l, new FeaturedFirstComparer(promoLevels)).Take(3))
			{
				WorkshopListItem component = Pool.Instantiate(_bestFromWorkshopTemplate);
				component.Show(item, OnBestLevelClick);
				component.Promoted = promoLevels.Contains(item.Id);
				component.Selected = false;
				component.transform.SetParent(container, worldPositionStays: false);
			}
		}

		private void OnBestLevelClick(IWorkshopObject level)
		{
			_loaderBlur.SetActive(true);
			// An unsubscribed level is loaded only after Subscribe reports no error; on error the
			// message is only logged.
			if (!level.IsSubscribed)
			{
				level.Subscribe(delegate(string err)
				{
					if (err != null)
					{
						Debug.LogError(err);
					}
					else
					{
						StartCoroutine(WorkshopMenu.LoadLevel(level, _loaderBlur));
					}
				});
			}
			else
			{
				StartCoroutine(WorkshopMenu.LoadLevel(level, _loaderBlur));
			}
		}
	}
}
