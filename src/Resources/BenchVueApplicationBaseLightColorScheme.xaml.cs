/*
 * Defines the light color-scheme skin fragment for this library, which registers itself with the
 * skin manager as a child of the shared BenchVue light color scheme, merged after it and marked
 * replaceable.
 */
using Keysight.Ccl.Wsl.UI.Managers;

namespace Keysight.BenchVue.Common.ApplicationBase.Resources
{
    public class BenchVueApplicationBaseLightColorScheme : Ccl.Wsl.UI.Resources.Skins.Skin
    {
        public BenchVueApplicationBaseLightColorScheme()
            : base("BenchVueApplicationBaseLightColorScheme", SkinCategories.All)
        {
            // BvAppBase_WslUtility.RegisterSkins calls Bv_WslUtility.RegisterSkins before
            // constructing this skin, so the parent lookup by type happens after the base skins
            // are registered.
            SkinManager.Instance.FindSkinInstance(typeof(UI.Assets.Wsl.BenchVueLightColorScheme)).RegisterSkinRelationship(typeof(BenchVueApplicationBaseLightColorScheme), SkinMergeOrder.ChildAfterParent, SkinCompatibility.Replaceable, SkinMiscRelationships.IgnorePreviousChildMergeOrderRules, true);
        }
    }
}
