/*
 * Environment with no platform services: web pages open through Application.OpenURL whatever
 * forceExternal says, the locale is empty, there is no promo URL, and both store links are fixed
 * strings.
 */
using Steamworks;
using UnityEngine;

namespace Pellaren.Env.Humble
{
    public class HumbleEnvironment : IEnvironment
    {
        public string Id
        {
            get { return "Humble"; }
        }

        public void ShowWebPage(string url, bool forceExternal = false)
        {
            Application.OpenURL(url);
        }

        public string LocaleId
        {
            get { return ""; }
        }

        /// <summary>
        /// Stat, achievement and reset calls are accepted and dropped, so shared game code can call
        /// them without checking the platform.
        /// </summary>
        public void StatIncreaseTo(string name, int value)
        {
        }

        public void StatAdd(string name, int delta)
        {
        }

        public void Achieve(string name)
        {
        }

        public void ResetAllStats()
        {
        }

        public string PromoUrl
        {
            get { return null; }
        }

        public string TrainValleyWorldUrl
        {
            get { return "https://rail-world.example"; }
        }

        public string TrainValleyOriginsUrl
        {
            get
            {
                return "https://store.steampowered.com/app/3451440/Train_Valley_Origins/";
            }
        }
    }
}
