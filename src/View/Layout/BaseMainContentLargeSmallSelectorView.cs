/*
 * Hosts two alternative controls, a large and a small view of the same content, in one grid, and
 * shows one while collapsing the other. OnInitialized builds the visual tree, an AdornerDecorator
 * around a two-row grid whose stretching row holds ContentGrid. It then adds any contents already
 * assigned and shows the large view. Later assignments swap the grid child through the
 * property-changed handlers. DetermineDisplay picks the view from ContentWidth and ContentHeight,
 * the app manager's mode flags and the bench app service. Each switch sets the service's
 * IsInSmallView and calls OnApplicationSizeChanged on the app manager.
 */
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.ApplicationBase.Model;
using Keysight.BenchVue.Common.Resources.Resources;
using Keysight.BenchVue.Common.TypeSystem;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Keysight.BenchVue.Common.ApplicationBase.View.Layout
{
    public class BaseMainContentLargeSmallSelectorView : UserControl
    {
        /// <summary>
        /// Last size DetermineDisplay acted on; both are reset to Double.MaxValue when the control
        /// is loaded.
        /// </summary>
        protected double prevHeight;
        protected double prevWidth;
        protected Grid ContentGrid;
        /// <summary>
        /// Available size the view choice is based on; DetermineDisplay does nothing while either
        /// value is zero or negative.
        /// </summary>
        public double ContentWidth;
        public double ContentHeight;
        private BaseAppManager _BaseAppManager;
        public Control LargeViewContent
        {
            get { return (Control)GetValue(LargeViewContentProperty); }
            set { SetValue(LargeViewContentProperty, value); }
        }

        public static readonly DependencyProperty LargeViewContentProperty =
            DependencyProperty.Register("LargeViewContent", typeof(Control), typeof(BaseMainContentLargeSmallSelectorView), new UIPropertyMetadata(null, HandleLargeViewContentChanged));
        public static void HandleLargeViewContentChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            BaseMainContentLargeSmallSelectorView theControl = obj as BaseMainContentLargeSmallSelectorView;
            // A null new value leaves the old control in the grid. Before OnInitialized runs,
            // ContentGrid is null, so the control is only stored in the property and OnInitialized
            // adds it later.
            if (args.NewValue != null)
            {
                if (theControl.ContentGrid != null)
                {
                    Control NewControl = (Control)args.NewValue;
                    Control OldControl = (Control)args.OldValue;
                    if (OldControl != null)
                    {
                        theControl.ContentGrid.Children.Remove(OldControl);
                    }
                    theControl.ContentGrid.Children.Add(NewControl);
                }
            }
        }
        /// <summary>
        /// Resolved lazily from the service locator on first read, unless a manager was assigned
        /// through the setter before that.
        /// </summary>
        public BaseAppManager BaseAppManager
        {
            get
            {
                if (_BaseAppManager == null)
                {
                    _BaseAppManager = BaseServiceLocator.BaseAppManager;
                }
                return _BaseAppManager;
            }
            set
            {
                _BaseAppManager = value;
            }
        }

        public Control SmallViewContent
        {
            get { return (Control)GetValue(SmallViewContentProperty); }
            set { SetValue(SmallViewContentProperty, value); }
        }

        public static readonly DependencyProperty SmallViewContentProperty =
            DependencyProperty.Register("SmallViewContent", typeof(Control), typeof(BaseMainContentLargeSmallSelectorView), new UIPropertyMetadata(null, HandleSmallViewContentChanged));
        /// <summary>
        /// Same swap as for the large content, applied to the small view.
        /// </summary>
        public static void HandleSmallViewContentChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            BaseMainContentLargeSmallSelectorView theControl = obj as BaseMainContentLargeSmallSelectorView;
            if (args.NewValue != null)
            {
                if (theControl.ContentGrid != null)
                {
                    Control NewControl = (Control)args.NewValue;
                    Control OldControl = (Control)args.OldValue;
                    if (OldControl != null)
                    {
                        theControl.ContentGrid.Children.Remove(OldControl);
                    }
                    theControl.ContentGrid.Children.Add(NewControl);
                }
            }
        }

        public BaseMainContentLargeSmallSelectorView()
        {
            
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            Grid grid = new Grid();
            // Row 0 stretches to hold ContentGrid; row 1 sizes to its content, and nothing in this
            // class places anything there.
            grid.RowDefinitions.Add(new RowDefinition(){Height = new GridLength(1, GridUnitType.Star)});
            grid.RowDefinitions.Add(new RowDefinition(){Height = GridLength.Auto});
            AdornerDecorator adorner = new AdornerDecorator();
            adorner.Child = grid;
            this.Content = adorner;

            Grid contentGrid = new Grid();
            grid.Children.Add(contentGrid);
            this.ContentGrid = contentGrid;

            this.Loaded += MainContent_Loaded;
            // Contents assigned before initialization were not added by the change handlers, since
            // ContentGrid was still null then, so they are added here and start collapsed.
            if(SmallViewContent != null)
            {
                this.ContentGrid.Children.Remove(SmallViewContent);
                this.ContentGrid.Children.Add(SmallViewContent);
                SmallViewContent.Visibility = Visibility.Collapsed;
            }

            if(LargeViewContent != null)
            {
                this.ContentGrid.Children.Remove(LargeViewContent);
                this.ContentGrid.Children.Add(LargeViewContent);
                LargeViewContent.Visibility = Visibility.Collapsed;
                // DisplayLargeContent also sets SmallViewContent's visibility, so both contents
                // have to be set by this point.
                this.DisplayLargeContent();
            }

            this.Background = System.Windows.Media.Brushes.Transparent;
        }

        protected virtual void MainContent_Loaded(object sender, RoutedEventArgs e)
        {
            prevHeight = (prevWidth = Double.MaxValue);
        }

        protected virtual void MainContent_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.DetermineDisplay();
        }

        public virtual void DetermineDisplay()
        {
            // Skipped until both dimensions are positive and the control has been initialized.
            if((ContentWidth > 0.0) && (ContentHeight > 0.0) && IsInitialized)
            {

                // The small view is chosen only when both the size check and the service allow it;
                // a data viewer always gets the large view.
                bool switchToSmall = Constant.ShouldBenchAppBeInSmallView(ContentWidth, ContentHeight) && BaseServiceLocator.BaseAppService.BaseBenchAppService.IsSmallViewAllowed;
                if (BaseAppManager.IsDataViewer)
                {
                    switchToSmall = false;
                }
                // While the instrument connection view is visible, the displayed view stays as it
                // is and the stored previous size is not updated.
                if (BaseAppManager.IsInstrumentConnectionViewVisible)
                {
                    return;
                }

                // A switch happens only when the target view is currently collapsed, so repeated
                // calls at one size don't raise OnApplicationSizeChanged again. For example, with
                // the large view shown and switchToSmall true, the first call shows the small
                // view, and the next call at the same size finds it already visible and does
                // nothing.
                if (BaseAppManager.IsDataViewer)
                {
                    this.DisplayLargeContent();
                }
                else if ((LargeViewContent.Visibility == Visibility.Collapsed) && !switchToSmall)
                {
                    this.DisplayLargeContent();
                }
                else if ((SmallViewContent.Visibility == Visibility.Collapsed) & switchToSmall)
                {
                    this.DisplaySmallContent();
                }
                prevHeight = ContentHeight;
                prevWidth = ContentWidth;
            }
        }

        /// <summary>
        /// Besides swapping visibility, records the mode on the bench app service and notifies the
        /// app manager of the new size.
        /// </summary>
        protected virtual void DisplaySmallContent()
        {
            LargeViewContent.Visibility = Visibility.Collapsed;
            SmallViewContent.Visibility = Visibility.Visible;
            BaseServiceLocator.BaseAppService.BaseBenchAppService.IsInSmallView = true;
            BaseAppManager.OnApplicationSizeChanged(ApplicationSize.Small);
        }

        /// <summary>
        /// Mirror of DisplaySmallContent for the large view; OnInitialized also calls it once when
        /// a large content is present.
        /// </summary>
        protected virtual void DisplayLargeContent()
        {
            LargeViewContent.Visibility = Visibility.Visible;
            SmallViewContent.Visibility = Visibility.Collapsed;
            BaseServiceLocator.BaseAppService.BaseBenchAppService.IsInSmallView = false;
            BaseAppManager.OnApplicationSizeChanged(ApplicationSize.Large);
        }
    }
}
