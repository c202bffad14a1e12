// Stand-in for the suite's WSL skin assets (Keysight.BenchVue.Common.UI.Assets.Wsl): the suite skin
// and its two color schemes, the utility that registers and applies them, and the display settings
// dialog. The suite skin's dictionary is UI/Assets/Wsl/BenchVueSkin.xaml; the color schemes hold
// nothing here. Which skin the host has chosen is the host's: the current skin stays as it is.
using System;
using System.Windows;
using Keysight.Ccl.Wsl.UI.Managers;
using Keysight.Ccl.Wsl.UI.Resources.Skins;

namespace Keysight.BenchVue.Common.UI.Assets.Wsl
{
    public class BenchVueSkinInfo
    {
    }

    public class BenchVueSkinChangedEventArgs : EventArgs
    {
        public BenchVueSkinInfo NewSkin { get; set; }
    }

    public class BenchVueSkin : Skin
    {
        public BenchVueSkin()
            : base("BenchVueSkin", SkinCategories.All & ~SkinCategories.ColorScheme)
        {
            Source = new Uri("pack://application:,,,/Keysight.BenchVue.Common;component/UI/Assets/Wsl/BenchVueSkin.xaml");
        }
    }

    public class BenchVueDarkColorScheme : Skin
    {
        public BenchVueDarkColorScheme()
            : base("BenchVueDarkColorScheme", SkinCategories.ColorScheme)
        {
        }
    }

    public class BenchVueLightColorScheme : Skin
    {
        public BenchVueLightColorScheme()
            : base("BenchVueLightColorScheme", SkinCategories.ColorScheme)
        {
        }
    }

    public static class Bv_WslUtility
    {
        public static void RegisterSkins()
        {
            SkinManager.Instance.AddSkin(new BenchVueSkin());
            SkinManager.Instance.AddSkin(new BenchVueDarkColorScheme());
            SkinManager.Instance.AddSkin(new BenchVueLightColorScheme());
        }

        /// <summary>Merges the registered skins into the application's resources, in the order they were added.</summary>
        public static void ApplySkins()
        {
            foreach (Skin skin in SkinManager.Instance.Skins)
            {
                Application.Current.Resources.MergedDictionaries.Add(skin);
            }
        }

        public static BenchVueSkinChangedEventArgs TranslateWslSkinChangedEventArgs(SkinChangedEventArgs e)
        {
            return new BenchVueSkinChangedEventArgs { NewSkin = new BenchVueSkinInfo() };
        }

        public static void ChangeToCurrentBenchVueSkin()
        {
        }
    }

    /// <summary>The developers' dialog for the skin's display settings.</summary>
    public class WslDisplaySettingsDialog : Window
    {
    }
}
