// Stand-in for the Ccl WSL skin library (Keysight.Ccl.Wsl.UI.*): skins, their categories and the skin manager.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Keysight.Ccl.Wsl.UI.Managers
{
    using Keysight.Ccl.Wsl.UI.Resources.Skins;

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

    /// <summary>Keeps the registered skins in the order they were added.</summary>
    public class SkinManager
    {
        private static readonly SkinManager _instance = new SkinManager();
        private readonly List<Skin> _skins = new List<Skin>();

        public static SkinManager Instance
        {
            get { return _instance; }
        }

        public event EventHandler<SkinChangedEventArgs> SkinChanged;

        public IList<Skin> Skins
        {
            get { return _skins; }
        }

        public void AddSkin(Skin skin)
        {
            _skins.Add(skin);
        }

        public Skin FindSkinInstance(Type skinType)
        {
            return _skins.FirstOrDefault(skin => skin.GetType() == skinType);
        }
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

        /// <summary>
        /// Ties a child skin to this one. Children are added to the skin manager after their
        /// parents, so merging in that order already puts each child after its parent.
        /// </summary>
        public void RegisterSkinRelationship(Type childSkinType, SkinMergeOrder mergeOrder, SkinCompatibility compatibility,
            SkinMiscRelationships miscRelationships, bool enabled)
        {
        }
    }
}
