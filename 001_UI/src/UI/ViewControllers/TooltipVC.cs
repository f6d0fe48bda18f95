/*
 * Shows a localized tooltip under a target RectTransform, either at once or after one second of
 * real time, and keeps it inside its parent's rectangle. Show cancels any pending display and runs
 * ShowCoroutine on Game.GameCanvasVC rather than on this object. _target records which target
 * currently owns the tooltip, so Hide calls from any other target are ignored unless forced. A
 * delayed tooltip stays up until the next left mouse press, then hides itself.
 */
using System.Collections;
using Client;
using Hull.Unity.Types;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace UI.ViewControllers
{

[RequireComponent(typeof(Localized))]
public class TooltipVC : CachedComponentsBehaviour
{

    [SerializeField] [CacheComponent] private Localized      _localized;
    [SerializeField] [CacheComponent] private RectTransform  _rectTransform;
    [SerializeField] [CacheComponent] private CanvasGroup    _canvasGroup;
    [SerializeField]                  private Text           _hotkey;

    private RectTransform _target;
    /// <summary>
    /// Handle of the running ShowCoroutine, kept so that a new Show or a Hide can stop it.
    /// </summary>
    private Coroutine _delay;

    public void Show(RectTransform target, string key, object[] p, Hotkey hk, bool instant)
    {
        if (_delay != null)
        {
            // The coroutine was started on GameCanvasVC, so it must be stopped on that same
            // behaviour.
            Game.GameCanvasVC.StopCoroutine(_delay);
            _delay = null;
        }
        _target = target;
        _delay = Game.GameCanvasVC.StartCoroutine(ShowCoroutine(target, key, p, hk, instant));
    }

    private readonly Vector3[] _corners = new Vector3[4];
    private IEnumerator ShowCoroutine(RectTransform target, string key, object[] p, Hotkey hk, bool instant)
    {
        _localized.SetKey(key, p);
        gameObject.SetActive(true);
        // Kept invisible during the delay and while it is being positioned, so it never flashes at
        // a stale position.
        _canvasGroup.alpha = 0f;
        if (hk)
        {
            _hotkey.gameObject.SetActive(true);
            _hotkey.text = InputManager.GetKeyCode(hk.Name, hk.Default).ToString();
        }
        else
            _hotkey.gameObject.SetActive(false);

        if (!instant)
            yield return new WaitForSecondsRealtime(1f);

        // из тайла в позицию
        target.GetWorldCorners(_corners);
        // Corners 0 and 3 are bottom-left and bottom-right, so this is the bottom centre of the
        // target.
        Vector3 v = (_corners[0]+_corners[3])*0.5f;
        _rectTransform.position = v;

        // проверка, выходит ли за границу экрана
        Bounds b = RectTransformUtility.CalculateRelativeRectTransformBounds(_rectTransform.parent, _rectTransform);
        ((RectTransform)_rectTransform.parent).GetLocalCorners(_corners);
        Bounds c = new Bounds((_corners[0] + _corners[2]) * 0.5f, _corners[2] - _corners[0]);
        v = Vector3.zero;
        // Each correction adds a margin of 10% of the tooltip's height. For example, a tooltip 50
        // high sticking out 20 past the left edge moves right by 25.
        float f = c.min.x - b.min.x;
        if (f > 0f)
            v.x += f + b.size.y*0.1f;
        f = c.max.x - b.max.x;
        if (f < 0f)
            v.x += f - b.size.y * 0.1f;
        f = c.min.y - b.min.y;
        // When it is not below the bottom edge, it is still moved down by the margin, away from
        // the target.
        if (f > 0f)
            v.y += f + b.size.y*0.1f;
        else
            v.y -= b.size.y * 0.1f;
        // Applied to localPosition because both bounds are measured in the parent's local space.
        _rectTransform.localPosition += v;
        _canvasGroup.alpha = 1f;

        if (instant)
            yield break;
    
        while (true)
        {
            if (Input.GetMouseButtonDown(0))
                break;
            yield return null;
        }
        Hide(target);
    }

    /// <summary>
    /// A stale target cannot close a tooltip that has since been shown for another target. force
    /// closes it whatever its owner.
    /// </summary>
    public void Hide(RectTransform target, bool force = false)
    {
        if (_target == target || force)
        {
            if (_delay != null)
            {
                Game.GameCanvasVC.StopCoroutine(_delay);
                _delay = null;
            }
            gameObject.SetActive(false);
        }
    }

}

}
