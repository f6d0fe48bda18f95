/*
 * Displays one workshop level in a list. Show binds the level and click callback, fills the title,
 * a placeholder author, star rating and the player's score, then asynchronously fills the author
 * name and preview image. Clicking the row or its button passes the bound level to the callback,
 * so Show must be called before any click.
 */
using UI;
using UI.ViewControllers;
using Pellaren.Workshop;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Menu.Workshop
{
    public class WorkshopListItem : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField]
        private RawImage _preview;

	    [SerializeField]
	    private Localized _label;

        [SerializeField]
        private Transform _starsContainer;

        [SerializeField]
        private Image _background;

        [SerializeField]
        private Transform _scoreStarsContainer;

        [SerializeField]
        private Text _scoreValue;

        [SerializeField]
        private GameObject _promoButton;

	    private System.Action<IWorkshopObject> _clickCallback;

	    private IWorkshopObject _info;

	    public bool Selected
	    {
	        // The selected colour is the same in both states; only the unselected colour depends
	        // on Promoted, so Promoted must be set before Selected for the right result.
	        set
	        {
	            if (Promoted)
	            {
	                _background.color = value ? new Color32(44, 88, 138, 255) : new Color32(107, 35, 62, 255);
	            }
	            else
	            {
	                _background.color = value ? new Color32(44, 88, 138, 255) : new Color32(40, 40, 40, 178);    
	            }

                if (_promoButton)
                {
                    _promoButton.SetActive(Promoted);
                }
	        }
	    }

	    public bool Promoted;

	    public IWorkshopObject WorkshopLevel
	    {
	        get { return _info; }
	    }

	    public void Show(IWorkshopObject info, System.Action<IWorkshopObject> onClick)
	    {
	        _clickCallback = onClick;

	        _info = info;

	        _label.SetParameters(info.Title, "?");

	        // The item can be rebound by a later Show before the name arrives; checking _info ==
	        // info drops stale results, and the _label check skips a destroyed label.
	        info.Author.GetName((string authorName) =>
	        {
                if (_label && _info == info)
                {
                    _label.SetParameters(info.Title, authorName);
                }
            });

	        // Cleared first so a reused item does not show the previous level's preview while the
	        // new texture loads.
	        _preview.texture = null;

            info.Preview.GetTexture(texture =>
            {
                if (_preview && _info == info)
                {
                    _preview.texture = (Texture) texture;
                }
                
            });

	        // Rating is scaled to five stars, for example 0.62 becomes 3.1 and rounds to 3.
	        FillStars(_starsContainer, Mathf.RoundToInt(info.Rating * 5));

	        // A total of zero hides every score star; a formatted time appears only for a full
	        // five-star result.
	        if (info.UserScore.TotalStars != 0)
	        {
	            FillStars(_scoreStarsContainer, info.UserScore.TotalStars);

	            _scoreValue.text =
	                info.UserScore.TotalStars == 5
                        ? InterfaceVC.FormatTime(info.UserScore.Result.Time)
	                    : "";
	        }
            else
            {
                FillStars(_scoreStarsContainer, 0, true);
                _scoreValue.text = "";
            }
	    }

        public void OnPointerClick(PointerEventData eventData)
        {
            _clickCallback(_info);
        }

        public void OnButtonClick()
        {
            _clickCallback(_info);
        }

	    /// <summary>
	    /// Expects at least ten children: the first five show filled stars, the next five show the
	    /// remainder. For filled=3, children 0–2 and 5–6 are active; empty hides all ten.
	    /// </summary>
	    public static void FillStars(Transform tf, int filled, bool empty = false)
	    {
	        for (int i = 0; i < 10; i++)
	        {
	            if (i < 5)
	            {
                    tf.GetChild(i).gameObject.SetActive(!empty && i < filled);
	            }
	            else
	            {
                    tf.GetChild(i).gameObject.SetActive(!empty && i - 5 < 5 - filled);
	            }
	        }
	    }
    }
}
