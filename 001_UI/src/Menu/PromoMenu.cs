/*
 * Shows a promo panel for one of two configured kinds, at most once per install unless forced, and
 * opens that kind's web page from the wishlist button. Show records the kind-specific PlayerPrefs
 * flag and activates the object; OnCloseClick only deactivates it, so the flag stays set.
 */
using UnityEngine;
using static Pellaren.Vendors;

namespace Menu
{
    public class PromoMenu : MonoBehaviour
    {
        public enum Kind
        {
            TVW,
            TVO
        }

        [SerializeField]
        private Kind _kind;

        public void OnWishlistClick()
        {
            switch (_kind)
            {
                case Kind.TVW:
                    Environment.ShowWebPage(Environment.TrainValleyWorldUrl, false);
                    break;
                case Kind.TVO:
                    Environment.ShowWebPage(Environment.TrainValleyOriginsUrl, false);
                    break;
                default:
                    // Reached only when _kind holds a value cast from outside the two declared
                    // members.
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        public void OnCloseClick()
        {
            gameObject.SetActive(false);
        }

        public bool Show(bool force = false)
        {
            // Each kind has its own flag key, so showing one promo does not suppress the other.
            string key = "";

            switch (_kind)
            {
                case Kind.TVW:
                    key = "TrainValleyWorldPromoShown";
                    break;
                case Kind.TVO:
                    key = "TrainValleyOriginsPromoShown1";
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }

            // GetInt returns 0 when the key is absent, so a fresh install shows the panel, and
            // force skips the check. The flag is written before activation, so a later call
            // returns false until the key is cleared.
            if (PlayerPrefs.GetInt(key, 0) == 0 || force)
            {
                PlayerPrefs.SetInt(key, 1);
                gameObject.SetActive(true);
                return true;
            }

            return false;
        }
    }
}
