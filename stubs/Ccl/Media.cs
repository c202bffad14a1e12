// Stand-in for the Ccl WSL media library (Keysight.Ccl.Wsl.UI.Media): the twelve trace colours.
using System.Windows.Media;

namespace Keysight.Ccl.Wsl.UI.Media
{
    public static class TraceColors
    {
        public static readonly Brush Trace1Brush = Brushes.Gold;
        public static readonly Brush Trace2Brush = Brushes.DeepSkyBlue;
        public static readonly Brush Trace3Brush = Brushes.HotPink;
        public static readonly Brush Trace4Brush = Brushes.LimeGreen;
        public static readonly Brush Trace5Brush = Brushes.DarkOrange;
        public static readonly Brush Trace6Brush = Brushes.MediumPurple;
        public static readonly Brush Trace7Brush = Brushes.Turquoise;
        public static readonly Brush Trace8Brush = Brushes.Tomato;
        public static readonly Brush Trace9Brush = Brushes.YellowGreen;
        public static readonly Brush Trace10Brush = Brushes.RoyalBlue;
        public static readonly Brush Trace11Brush = Brushes.Orchid;
        public static readonly Brush Trace12Brush = Brushes.Silver;
    }
}
