/*
 * Follows the model's next-train index. A negative index fades the selector out; any other index
 * fades it in and slides it over the depot entry with that train id.
 */
using System;
using Hull.Unity.Animation;
using Replicator.Implementation.Model;
using Replicator.Implementation.View;
using Shared.Model;
using Client;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
namespace UI.ViewControllers
{
    public class DepotSelectorVC : TypedBindedComponent<TVModel, ModelProperty<Int32>>
    {
	[SerializeField] private CanvasGroup _canvasGroup;
	[SerializeField] private RectTransform _transform;
	[SerializeField] private Transform _depotTransform;

	private void Awake() {
	    PropertyName = Game.Model.TrainsModel.NextTrain.Name;
	}
	
	protected override void PropertyChanged(ModelProperty<Int32> property, TVModel model) {
	    if (property.V < 0) {
		// Fades start only from fully visible or fully hidden, so a tween already underway is not
		// restarted.
		if (_canvasGroup.alpha >= 1f - Mathf.Epsilon)
		    StartCoroutine(new Tweener(0.5f, t => {
			_canvasGroup.alpha = Mathf.Lerp(1f, 0f, t);
		    }, null, true));
	    } else {
		if (_canvasGroup.alpha <= Mathf.Epsilon)
		    StartCoroutine(new Tweener(0.5f, t => {
			_canvasGroup.alpha = Mathf.Lerp(0f, 1f, t);
		    }, null, true));
		
		foreach (Transform child in _depotTransform) {
		    var trainInfo = child.GetComponent<DepotTrainVC>();
		    if (trainInfo != null && trainInfo.TrainId == property.V) {
			// The start is captured before the tween, so every frame lerps from the same point to
			// the entry's position over 0.5 seconds with expo ease-out.
			var startPosition = _transform.anchoredPosition;
			StartCoroutine(new Tweener(0.5f, t => {
			    _transform.anchoredPosition = Vector3.Lerp(startPosition, ((RectTransform) child).anchoredPosition, t);
			}, Easing.ExpoEaseOut, true));
			break;
		    }
		}
	    }
	}
    }
}
