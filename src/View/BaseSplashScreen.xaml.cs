using System.CodeDom.Compiler;
using System.Windows;

namespace Keysight.BenchVue.Common.ApplicationBase.View
{
    /// <summary>
    /// Interaction logic for BaseSplashScreen.xaml
    /// </summary>
    public partial class BaseSplashScreen : Window
    {
        #region Dependancy Properties

        /// <summary>
        /// Defaults to false, and the text properties below default to an empty string, so any line
        /// left unset binds to empty text.
        /// </summary>
        public static readonly DependencyProperty ShowBetaProperty =
            DependencyProperty.Register("ShowBeta", typeof(bool), typeof(BaseSplashScreen),
                new PropertyMetadata(false));

        public static readonly DependencyProperty Line1Property =
            DependencyProperty.Register("Line1", typeof(string), typeof(BaseSplashScreen),
                new PropertyMetadata(""));

        public static readonly DependencyProperty Line2Property =
            DependencyProperty.Register("Line2", typeof(string), typeof(BaseSplashScreen),
                new PropertyMetadata(""));

        public static readonly DependencyProperty Line3Property =
            DependencyProperty.Register("Line3", typeof(string), typeof(BaseSplashScreen),
                new PropertyMetadata(""));

        public static readonly DependencyProperty CopyrightStringProperty =
            DependencyProperty.Register("CopyrightString", typeof(string), typeof(BaseSplashScreen),
                new PropertyMetadata(""));

        #endregion Dependancy Properties

        #region Public Properties

        public bool ShowBeta
        {
            get => (bool) GetValue(ShowBetaProperty);
            set => SetValue(ShowBetaProperty, value);
        }

        public string Line1
        {
            set => SetValue(Line1Property, value);
            get => (string) GetValue(Line1Property);
        }

        public string Line2
        {
            set => SetValue(Line2Property, value);
            get => (string) GetValue(Line2Property);
        }

        public string Line3
        {
            set => SetValue(Line3Property, value);
            get => (string) GetValue(Line3Property);
        }

        public string CopyrightString
        {
            set => SetValue(CopyrightStringProperty, value);
            get => (string) GetValue(CopyrightStringProperty);
        }

        #endregion Public Properties

        #region Constructor

        public BaseSplashScreen()
        {
            InitializeComponent();

            // Set after InitializeComponent, so source-less bindings in the markup resolve against
            // this window's own properties.
            DataContext = this;

            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            HorizontalAlignment = HorizontalAlignment.Center;
            VerticalAlignment = VerticalAlignment.Center;
            // Kept out of the taskbar so only the application's main window appears there.
            ShowInTaskbar = false;
        }

        #endregion Constructor
    }
}
