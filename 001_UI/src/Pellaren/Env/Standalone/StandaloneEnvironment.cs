/*
 * Environment for a plain desktop build: every web page goes to the system browser through
 * Application.OpenURL, the locale id is empty, PromoUrl is null and the two store links are
 * constant strings.
 */
using Steamworks;
using UnityEngine;

namespace Pellaren.Env.Standalone
{
    public class StandaloneEnvironment : IEnvironment
    {
        public string Id
        {
            get { return "Standalone"; }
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
        /// Progress reporting is a no-op here, so stats and achievements are simply discarded.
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
