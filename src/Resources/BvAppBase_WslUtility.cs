/*
 * Sets up the skins for this library: RegisterSkins registers the shared BenchVue skins, then adds
 * this library's main skin and its dark and light color-scheme fragments. Initialize runs that
 * registration, applies the skins unless told to skip, and then records that setup has finished.
 */
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.BenchVue.Common.UI.Assets.Wsl;
using Keysight.Ccl.Wsl.UI.Managers;

namespace Keysight.BenchVue.Common.ApplicationBase.Resources
{
    public static class BvAppBase_WslUtility
    {
        /// <summary>
        /// Set only at the end of Initialize; calling RegisterSkins on its own leaves it false.
        /// </summary>
        public static bool IsInitialized = false;

        public static void Initialize(bool SkipApplySkins = false)
        {
            RegisterSkins();

            if (!SkipApplySkins)
            {
                Bv_WslUtility.ApplySkins();
            }

            IsInitialized = true;
        }

        public static void RegisterSkins()
        {
            // The shared skins are registered first because each fragment's constructor looks up
            // its parent skin instance by type.
            Bv_WslUtility.RegisterSkins();

            BenchVueLogger.Instance.Log("[BvAppBase_WslUtility] Skin Setup");

            BenchVueLogger.Instance.Log("[BvAppBase_WslUtility] Adding the BenchVueApplicationBaseSkin skin fragment to the registered list of available skins. Also setting it up to always be loaded after the BenchVueSkin skin");

            SkinManager.Instance.AddSkin(new BenchVueApplicationBaseSkin());

            BenchVueLogger.Instance.Log("[BvAppBase_WslUtility] Adding delta color scheme skin fragments on top of the BenchVueLightColorScheme & BenchVueDarkColorScheme color scheme skin fragments for BenchVueApplicationBase specific color needs");

            SkinManager.Instance.AddSkin(new BenchVueApplicationBaseDarkColorScheme());

            SkinManager.Instance.AddSkin(new BenchVueApplicationBaseLightColorScheme());
        }
    }
}
