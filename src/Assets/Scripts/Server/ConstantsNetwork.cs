/*
 * Network constants derived from the settings: the game server's base address (always ending in
 * "/") and the bundle type, the folder of the bundle server that holds this platform's bundles in
 * the screen's quality (platform name plus GameSettings' SD or HD postfix).
 */
using UnityEngine;

namespace Assets.Scripts.Server
{
    public static class ConstantsNetwork
    {
        /// <summary>
        /// Screens at least this wide get the HD bundles.
        /// </summary>
        private const int HD_SCREEN_WIDTH = 1080;

        public static string GetBaseURL()
        {
            string url = ResourceManager.GetGeneralSettings().GetBaseURL() ?? string.Empty;
            return url.EndsWith("/") ? url : url + "/";
        }

        public static string GetBundleType()
        {
            GameSettings settings = ResourceManager.GetGameSettings();
            string postfix = Screen.width >= HD_SCREEN_WIDTH ? settings.BundlesPostfixHD : settings.BundlesPostfixSD;
            return GetPlatformName() + (postfix ?? string.Empty);
        }

        public static string GetPlatformName()
        {
            return Application.platform == RuntimePlatform.IPhonePlayer ? "ios" : "android";
        }
    }
}
