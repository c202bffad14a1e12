// Stand-in for the Ccl WSL skin library (Keysight.Ccl.Wsl.UI.*): skins, their categories and the skin manager.
using System;

namespace Keysight.Ccl.Wsl.UI.Managers
{
    [Flags]
    public enum SkinCategories
    {
        ColorScheme = 1,
        Layout = 2,
        All = ColorScheme | Layout
    }

    public enum SkinMergeOrder
    {
        ChildAfterParent
    }

    public enum SkinCompatibility
    {
        Replaceable
    }

    public enum SkinMiscRelationships
    {
        IgnorePreviousChildMergeOrderRules
    }

    public class SkinChangedEventArgs : EventArgs
    {
    }
}

namespace Keysight.Ccl.Wsl.UI.Resources.Skins
{
    using Keysight.Ccl.Wsl.UI.Managers;

    public class Skin : System.Windows.ResourceDictionary
    {
        public Skin(string name, SkinCategories categories)
        {
        }
    }
}
