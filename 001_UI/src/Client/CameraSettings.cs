/*
 * Turns the camera's ambient obscurance and antialiasing effects on or off to match the current
 * settings, checking once when enabled and again on each SettingsVC.OnSettingsChange while
 * enabled.
 */
using Hull.Unity.Types;
using UI.ViewControllers;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

namespace Client
{
    /// <summary>
    /// - Hooks up on SettingsVC.OnSettingsChange delegate each time CameraSettings is enabled
    /// </summary>
    [RequireComponent(typeof(Antialiasing))]
    [RequireComponent(typeof(ScreenSpaceAmbientObscurance))]
    public class CameraSettings : CachedComponentsBehaviour
    {

        [SerializeField] [CacheComponent] private Antialiasing _antialiasing;
        [SerializeField] [CacheComponent] private ScreenSpaceAmbientObscurance _ssao;

        private void OnEnable()
        {
            // Subscribing here and unsubscribing in OnDisable keeps the static event from calling
            // a camera that is disabled.
            SettingsVC.OnSettingsChange += Setup;
            
            Setup();
        }

        private void OnDisable()
        {
            SettingsVC.OnSettingsChange -= Setup;
        }

        private void Setup()
        {
            // SSAO runs at any quality level above index 0. Antialiasing runs only when the stored
            // option is exactly 1, so a missing key (default 0) leaves it off.
            _ssao.enabled = QualitySettings.GetQualityLevel() > 0;
            _antialiasing.enabled = PersistentData.GetInt("Options:AntiAliasing", 0) == 1;
        }
    }
}
