/*
 * Implements the environment interface on top of the EOS manager singleton. Every stat and
 * achievement call is followed by SaveStats, so buffered stats are sent immediately when a product
 * user is signed in. Web pages open through Application.OpenURL whatever forceExternal says, and
 * the link properties return fixed addresses.
 */
using UnityEngine;
using Pellaren.Env.Epic;

namespace Pellaren.Env.Epic
{
    public class EpicEnvironment : IEnvironment
    {
        public string Id => "Epic";

        public void ShowWebPage(string url, bool forceExternal = false)
        {
            Application.OpenURL(url);
        }

        /// <summary>
        /// Empty until the user info query has succeeded.
        /// </summary>
        public string LocaleId => EosManager.Instance.LocaleId;

        /// <summary>
        /// Goes through StatSet, so a lower value never replaces a higher one still waiting to be
        /// sent.
        /// </summary>
        public void StatIncreaseTo(string name, int value)
        {
            EosManager.Instance.StatSet(name, value);
            EosManager.Instance.SaveStats();
        }

        public void StatAdd(string name, int delta)
        {
            EosManager.Instance.StatAdd(name, delta);
            EosManager.Instance.SaveStats();
        }

        public void Achieve(string name)
        {
            EosManager.Instance.Achieve(name);
            // This flush sends any pending stats; the achievement request itself does not depend
            // on it.
            EosManager.Instance.SaveStats();
        }

        public void ResetAllStats()
        {
        }

        public string PromoUrl => "http://promo-site.example/promo/data-egs.json";

        public string TrainValleyWorldUrl => "https://world-site.example/?utm_source=gameapp&utm_medium=egspopup&utm_campaign=worldsite";

        public string TrainValleyOriginsUrl =>
            "https://store.steampowered.com/app/3451440/Train_Valley_Origins/";
    }
}
