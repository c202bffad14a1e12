/*
 * Defines this library's main skin fragment, which attaches itself to the shared BenchVue skin as
 * a child merged after its parent and marked replaceable.
 */
using Keysight.Ccl.Wsl.UI.Managers;

namespace Keysight.BenchVue.Common.ApplicationBase.Resources
{
    public class BenchVueApplicationBaseSkin : Ccl.Wsl.UI.Resources.Skins.Skin
    {
        public BenchVueApplicationBaseSkin()
            : base("BenchVueApplicationBaseSkin", SkinCategories.All & ~SkinCategories.ColorScheme)
        {
            SkinManager.Instance.FindSkinInstance(typeof(UI.Assets.Wsl.BenchVueSkin)).RegisterSkinRelationship(typeof(BenchVueApplicationBaseSkin), SkinMergeOrder.ChildAfterParent, SkinCompatibility.Replaceable, SkinMiscRelationships.IgnorePreviousChildMergeOrderRules, true);
        }
    }
}
