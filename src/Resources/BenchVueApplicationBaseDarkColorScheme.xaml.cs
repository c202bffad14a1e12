/*
 * Defines the dark color-scheme skin fragment for this library, which registers itself with the
 * skin manager as a child of the shared BenchVue dark color scheme, merged after it and marked
 * replaceable.
 */
using Keysight.Ccl.Wsl.UI.Managers;

namespace Keysight.BenchVue.Common.ApplicationBase.Resources
{
    public class BenchVueApplicationBaseDarkColorScheme : Ccl.Wsl.UI.Resources.Skins.Skin
    {
        public BenchVueApplicationBaseDarkColorScheme()
            : base("BenchVueApplicationBaseDarkColorScheme", SkinCategories.All)
        {
            // BvAppBase_WslUtility.RegisterSkins calls Bv_WslUtility.RegisterSkins before
            // constructing this skin, so the parent lookup by type happens after the base skins
            // are registered.
            SkinManager.Instance.FindSkinInstance(typeof(UI.Assets.Wsl.BenchVueDarkColorScheme)).RegisterSkinRelationship(typeof(BenchVueApplicationBaseDarkColorScheme), SkinMergeOrder.ChildAfterParent, SkinCompatibility.Replaceable, SkinMiscRelationships.IgnorePreviousChildMergeOrderRules, true);
        }
    }
}
