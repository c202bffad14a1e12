/*
 * Base user control for application mode views. Like the main content host, it wraps its content
 * in a Grid and adds a blackout overlay bound to BlackoutViewModel on the inherited data context.
 * The small and large derived views set ApplicationSize in their constructors. The constructor
 * applies the themed background and creates an empty header presenter, while the overlay work
 * happens once in OnInitialized and is skipped in the designer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Keysight.BenchVue.Common.ApplicationBase.Model;
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.BenchVue.Common.UI.Controls;

namespace Keysight.BenchVue.Common.ApplicationBase.View
{
    public class BaseModeView : UserControl
    {
        #region Public Static DependancyProperties

        /// <summary>
        /// Defaults to true and is read only in OnInitialized, so it has to be set before
        /// initialization.
        /// </summary>
        public static readonly DependencyProperty InsertBlackOutOverlayProperty =
            DependencyProperty.Register("InsertBlackOutOverlay", typeof(bool), typeof(BaseModeView),
                new PropertyMetadata(true));

        #endregion Public Static DependancyProperties

        #region Public Dependancy Propreties

        public bool InsertBlackOutOverlay
        {
            get => (bool) GetValue(InsertBlackOutOverlayProperty);
            set => SetValue(InsertBlackOutOverlayProperty, value);
        }

        #endregion Public Dependancy Propreties

        #region Public Data Members

        /// <summary>
        /// Set by the constructors of the small and large derived views.
        /// </summary>
        public ApplicationSize ApplicationSize;

        public string ApplicationMode;

        public ContentPresenter HeaderContentPresenter;

        #endregion Public Data Members

        #region Protected Data Members

        /// <summary>
        /// These header fields are declared for derived views; nothing in this class assigns them.
        /// </summary>
        protected Grid _headerGrid;
        protected TextBlock _headerText;
        protected Viewbox _headerIconViewbox;
        protected Grid _mainContentGrid;

        #endregion Protected Data Members

        #region Constructor

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public BaseModeView()
        {
            SetResourceReference(BackgroundProperty, "Layout.ApplicationFrame.Content.Fill.Brush");

            HeaderContentPresenter = new ContentPresenter();
        }

        #endregion Constructor

        #region Protected Implementation

        /// <summary>
        /// Raises the Initialized event.
        /// </summary>
        /// <param name="e">The event arguments</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // In the designer the content is left untouched and no overlay is added.
            if (Constant.IsInDesignMode)
            {
                return;
            }

            if (InsertBlackOutOverlay)
            {
                // Content is usually set to the OutputScreen in the parent controller.
                if (Content != null && Content is Grid)
                {
                    _mainContentGrid = (Grid) Content;
                }
                else
                {
                    // Non-Grid content is detached by setting Content to null before it goes into
                    // the wrapper, because an element can have only one logical parent. Null
                    // content leaves a grid that holds only the overlay.
                    _mainContentGrid = new Grid();
                    UIElement content = (UIElement) Content;
                    Content = null;
                    if (content != null)
                    {
                        _mainContentGrid.Children.Add(content);
                    }
                }

                var blackoutOverlay = new AppBlackoutOverlay();
                Grid.SetRow(blackoutOverlay, 0);
                Grid.SetColumn(blackoutOverlay, 0);
                // Spans every defined row and column, or 1 for a grid with no definitions, so the
                // overlay covers the whole grid.
                Grid.SetRowSpan(blackoutOverlay,
                    _mainContentGrid.RowDefinitions.Count != 0 ? _mainContentGrid.RowDefinitions.Count : 1);
                Grid.SetColumnSpan(blackoutOverlay,
                    _mainContentGrid.ColumnDefinitions.Count != 0 ? _mainContentGrid.ColumnDefinitions.Count : 1);
                // Uses 1000000, one lower than the value BaseMainContent gives its overlay.
                Panel.SetZIndex(blackoutOverlay, 1000000);

                // AppBlackoutOverlay actually sits on top of the ImmersivePopup from ApplicationShellView
                // ApplicationShellView.MainContentHostPopupControl has the ZIndex set to 1000000.

                // Setup the Databindings
                blackoutOverlay.SetBinding(VisibilityProperty,
                    new Binding("BlackoutViewModel.IsBlackoutVisible")
                        {Converter = new BooleanToVisibilityConverter()});
                blackoutOverlay.SetBinding(AppBlackoutOverlay.TitleProperty,
                    new Binding("BlackoutViewModel.BlackoutTitle"));
                blackoutOverlay.SetBinding(AppBlackoutOverlay.SubTitleProperty,
                    new Binding("BlackoutViewModel.BlackoutSubTitle"));
                blackoutOverlay.SetBinding(AppBlackoutOverlay.IconOptionsProperty,
                    new Binding("BlackoutViewModel.BlackoutIconOptions"));
                blackoutOverlay.SetBinding(AppBlackoutOverlay.ActionOptionsProperty,
                    new Binding("BlackoutViewModel.BlackoutActionOptions"));
                blackoutOverlay.SetBinding(AppBlackoutOverlay.ProgressValueProperty,
                    new Binding("BlackoutViewModel.BlackoutProgressValue"));
                // The tag sets this overlay apart from the untagged one that BaseMainContent
                // creates.
                blackoutOverlay.Tag = "ModeBlackOut";

                _mainContentGrid.Children.Add(blackoutOverlay);
                Content = _mainContentGrid;
            }
        }

        #endregion Protected Implementation
    }
}
