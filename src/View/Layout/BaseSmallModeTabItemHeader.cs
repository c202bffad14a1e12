using Keysight.BenchVue.Common.TypeSystem;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Keysight.BenchVue.Common.ApplicationBase.View.Layout
{
    /// <summary>
    /// Use this source to fit the title and icon of a tabitem header to its owner. The 
    /// width of the tabitem is determined by the largetview content, and the small view size
    /// will (typically) be narrower than the largeview, meaning that the tabitem header
    /// text will likely be truncated. This addresses this problem.
    /// </summary>
    public class BaseSmallModeTabItemHeader : UserControl
    {
        /// <summary>
		/// Header content grid.
		/// </summary>
        protected Grid _headerGrid;
        /// <summary>
		/// Header Text.
		/// </summary>
		protected TextBlock _headerText;
        /// <summary>
		/// Header Icon.
		/// </summary>
		protected Viewbox _headerIconViewbox;

        public string HeaderText
        {
            get { return (string)GetValue(HeaderTextProperty); }
            set { SetValue(HeaderTextProperty, value); }
        }

        public static readonly DependencyProperty HeaderTextProperty =
            DependencyProperty.Register("HeaderText", typeof(string), typeof(BaseSmallModeTabItemHeader), new UIPropertyMetadata(null, HandleHeaderTextChanged));
        /// <summary>
        /// Method to have any changes applied.
        /// </summary>
        /// <param name="obj">Dependency object.</param>
        /// <param name="args">Event arguments.</param>
        public static void HandleHeaderTextChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            BaseSmallModeTabItemHeader theControl = obj as BaseSmallModeTabItemHeader;
            if (args.NewValue != null)
            {
                string theText = (string)args.NewValue;
                if (theControl._headerText != null)
                {
                    theControl._headerText.Text = theText;
                }

            }
        }

        public string HeaderToolTip
        {
            get { return (string)GetValue(HeaderToolTipProperty); }
            set { SetValue(HeaderToolTipProperty, value); }
        }

        public static readonly DependencyProperty HeaderToolTipProperty =
            DependencyProperty.Register("HeaderToolTip", typeof(string), typeof(BaseSmallModeTabItemHeader), new UIPropertyMetadata(null, HandleHeaderToolTipChanged));
        /// <summary>
        /// Method to have any changes applied.
        /// </summary>
        /// <param name="obj">Dependency object.</param>
        /// <param name="args">Event arguments.</param>
        public static void HandleHeaderToolTipChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            BaseSmallModeTabItemHeader theControl = obj as BaseSmallModeTabItemHeader;
            if (args.NewValue != null)
            {
                string theText = (string)args.NewValue;
                if (theControl._headerGrid != null)
                {
                    theControl._headerGrid.ToolTip = theText;
                }

            }
        }

        public UIElement HeaderIcon
        {
            get { return (UIElement)GetValue(HeaderIconProperty); }
            set { SetValue(HeaderIconProperty, value); }
        }

        public static readonly DependencyProperty HeaderIconProperty =
            DependencyProperty.Register("HeaderIcon", typeof(UIElement), typeof(BaseSmallModeTabItemHeader), new UIPropertyMetadata(null, HandleHeaderIconChanged));
        public static void HandleHeaderIconChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            BaseSmallModeTabItemHeader theControl = obj as BaseSmallModeTabItemHeader;
            if (args.NewValue != null)
            {
                UIElement theIcon = (UIElement)args.NewValue;
                if (theControl._headerIconViewbox != null)
                {
                    theControl._headerIconViewbox.Child = theIcon;
                }

            }
        }

        public BaseSmallModeTabItemHeader()
        {

        }

        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            this.CreateHeaderContent();
        }

        /// <summary>
        /// Create the header content
        /// </summary>
        protected virtual void CreateHeaderContent()
        {
            // Create a grid for the TabItem's Icon and Text
            _headerGrid = new Grid();
            _headerGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });                            // Icon column
            _headerGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });      // Text column

            // Create an instance icon
            _headerIconViewbox = new Viewbox();
            _headerIconViewbox.Width = 35;
            _headerIconViewbox.Height = 35;
            _headerGrid.Children.Add(_headerIconViewbox);
            if (HeaderIcon != null)
            {
                _headerIconViewbox.Child = HeaderIcon;
            }

            Label textLabel = new Label() { VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Center };

            // Create header text
            _headerText = new TextBlock();
            _headerText.Margin = new System.Windows.Thickness(5, 2, 5, 2);
            _headerText.Text = this.HeaderText;

            // Put the textblock into the label, in the text column
            textLabel.Content = _headerText;
            Grid.SetColumn(textLabel, 1);
            _headerGrid.Children.Add(textLabel);

            // Setup some properties
            _headerGrid.Background = Brushes.Transparent; // Make the entire header button clickable.
            _headerGrid.IsHitTestVisible = true;
            _headerGrid.ToolTip = this.HeaderToolTip;

            this.AddChild(_headerGrid);

        }
    }
}
