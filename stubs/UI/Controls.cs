// Stand-in for the suite's UI controls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Keysight.BenchVue.Common.TypeSystem;

namespace Keysight.BenchVue.Common.UI.Controls
{
    public enum AppBlackoutIconOptions
    {
        InProgress,
        InstrumentConnectionPaused,
        InstrumentKeyLock,
        FirmwareUnsupported,
        Export,
        Warning,
        Error
    }

    public class PoppableContainer : ContentControl
    {
    }

    public enum BenchVueDialogButtonOptions
    {
        Default,
        YesNo
    }

    /// <summary>The suite's main window: the caption's pop-in, help and settings buttons are the suite's; here only their properties.</summary>
    public class BenchVueWindow : Window
    {
        public static readonly DependencyProperty PopInCommandProperty = DependencyProperty.Register("PopInCommand", typeof(ICommand), typeof(BenchVueWindow));
        public static readonly DependencyProperty PopInVisibleProperty = DependencyProperty.Register("PopInVisible", typeof(bool), typeof(BenchVueWindow));
        public static readonly DependencyProperty SettingsVisibleProperty = DependencyProperty.Register("SettingsVisible", typeof(bool), typeof(BenchVueWindow));
        public static readonly DependencyProperty HelpCommandProperty = DependencyProperty.Register("HelpCommand", typeof(ICommand), typeof(BenchVueWindow));
        public static readonly DependencyProperty SettingsCommandProperty = DependencyProperty.Register("SettingsCommand", typeof(ICommand), typeof(BenchVueWindow));

        /// <summary>Re-reads the caption texts after a language change; the stand-in caption has none.</summary>
        public void UpdateStrings()
        {
        }
    }

    /// <summary>
    /// The suite's dialog window. Where the Default buttons are asked for, a plain row shows below the content:
    /// OK (closes with true once OnOK agrees), Cancel, and Help (the HelpCommand) where HelpButtonVisible is set.
    /// </summary>
    public class BenchVueDialogWindow : Window
    {
        public static readonly DependencyProperty HelpCommandProperty = DependencyProperty.Register("HelpCommand", typeof(ICommand), typeof(BenchVueDialogWindow));

        public BenchVueDialogButtonOptions BenchVueDialogButton { get; set; }
        public bool HelpButtonVisible { get; set; }

        /// <summary>OK was pressed; false keeps the dialog open.</summary>
        protected virtual bool OnOK()
        {
            return true;
        }

        private void AddButtons()
        {
            if (BenchVueDialogButton != BenchVueDialogButtonOptions.Default)
            {
                return;
            }
            var ok = new Button { Content = "OK", IsDefault = true, MinWidth = 80, Margin = new Thickness(4) };
            ok.Click += (s, e) => { if (OnOK()) DialogResult = true; };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(new Button { Content = "Cancel", IsCancel = true, MinWidth = 80, Margin = new Thickness(4) });
            if (HelpButtonVisible)
            {
                var help = new Button { Content = "Help", MinWidth = 80, Margin = new Thickness(4) };
                help.SetBinding(ButtonBase.CommandProperty, new Binding("HelpCommand") { Source = this });
                buttons.Children.Add(help);
            }
            object content = Content;
            Content = null;
            var panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(new ContentControl { Content = content });
            Content = panel;
        }

        /// <summary>Asks the question in a message box; true for Yes (or OK).</summary>
        public static bool ShowDialog(string title, string message, BenchVueDialogButtonOptions buttons, bool isPoppedIn)
        {
            MessageBoxResult result = MessageBox.Show(message, title,
                buttons == BenchVueDialogButtonOptions.YesNo ? MessageBoxButton.YesNo : MessageBoxButton.OKCancel);
            return result == MessageBoxResult.Yes || result == MessageBoxResult.OK;
        }

        public bool? ShowDialogModal(bool isPoppedIn)
        {
            AddButtons();
            return ShowDialog();
        }

        public bool? ShowDialogModal(Window owner)
        {
            Owner = owner;
            AddButtons();
            return ShowDialog();
        }
    }

    public class AboutBox : BenchVueDialogWindow
    {
        public string ApplicationName { get; set; }
        public string ApplicationNameSubtitle { get; set; }
        public string Copyright { get; set; }
        public string MatlabCopyright { get; set; }
        public string ApplicationVersionInformation { get; set; }
        public Uri SupportLink { get; set; }
        public Uri LicenseUpgradeLink { get; set; }
        public Visibility LicenseUpgradeVisibility { get; set; }
    }

    /// <summary>The overlay a view shows over itself while it is blacked out; the stand-in skin gives it a plain look.</summary>
    public class AppBlackoutOverlay : Control
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(AppBlackoutOverlay));
        public static readonly DependencyProperty SubTitleProperty = DependencyProperty.Register("SubTitle", typeof(string), typeof(AppBlackoutOverlay));
        public static readonly DependencyProperty IconOptionsProperty = DependencyProperty.Register("IconOptions", typeof(AppBlackoutIconOptions), typeof(AppBlackoutOverlay));
        public static readonly DependencyProperty ActionOptionsProperty = DependencyProperty.Register("ActionOptions", typeof(IEnumerable), typeof(AppBlackoutOverlay));
        public static readonly DependencyProperty ProgressValueProperty = DependencyProperty.Register("ProgressValue", typeof(int), typeof(AppBlackoutOverlay));
    }

    /// <summary>One action offered on a blackout overlay.</summary>
    public class BlackoutMenuOptionViewModel
    {
        public BlackoutMenuOptionViewModel(string text, string toolTip, ICommand command)
        {
            Text = text;
            ToolTip = toolTip;
            Command = command;
        }

        public BlackoutMenuOptionViewModel(string text, ICommand command, bool isCancel)
            : this(text, null, command)
        {
            IsCancel = isCancel;
        }

        public string Text { get; private set; }
        public string ToolTip { get; private set; }
        public ICommand Command { get; private set; }
        public bool IsCancel { get; private set; }
    }

    /// <summary>The suite's notification pop-up, plain: the messages it is given and a button that clears them.</summary>
    public class NotificationsPopup : Popup
    {
        public static readonly DependencyProperty NotificationsProperty = DependencyProperty.Register("Notifications", typeof(IEnumerable), typeof(NotificationsPopup));
        public static readonly DependencyProperty ClearCommandProperty = DependencyProperty.Register("ClearCommand", typeof(ICommand), typeof(NotificationsPopup));

        public NotificationsPopup()
        {
            StaysOpen = false;
            var list = new ItemsControl { DisplayMemberPath = "Message" };
            list.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Notifications") { Source = this });
            var clear = new Button { Content = "Clear", HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 5, 0, 0) };
            clear.SetBinding(ButtonBase.CommandProperty, new Binding("ClearCommand") { Source = this });
            var panel = new StackPanel { MinWidth = 200 };
            panel.Children.Add(list);
            panel.Children.Add(clear);
            Child = new Border { Background = Brushes.White, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Padding = new Thickness(5), Child = panel };
        }

        public IEnumerable Notifications
        {
            get { return (IEnumerable)GetValue(NotificationsProperty); }
            set { SetValue(NotificationsProperty, value); }
        }

        public ICommand ClearCommand
        {
            get { return (ICommand)GetValue(ClearCommandProperty); }
            set { SetValue(ClearCommandProperty, value); }
        }
    }

    /// <summary>The suite's busy indicator.</summary>
    public class SprocketControl : Control
    {
    }

    public class InstrumentListItemModel
    {
        public List<InstrumentResource> RelatedResources { get; set; }
    }

    public class InstrumentViewModel
    {
        public InstrumentListItemModel Model { get; set; }
    }

    /// <summary>
    /// The suite's instrument connection view model. Finding instruments is the host's, and the host
    /// has none here; simulated (demo mode), it finds one simulated instrument of each filtered class.
    /// Connect, once an instrument is selected, raises ConnectClicked.
    /// </summary>
    public class InstrumentConnectionHelperViewModel : ViewModelBase
    {
        private readonly List<string> _instrumentClassFilters = new List<string>();
        private ICommand _connectCommand;

        public InstrumentConnectionHelperViewModel(bool isSimulated)
        {
            IsSimulated = isSimulated;
            Instruments = new ObservableCollection<InstrumentViewModel>();
        }

        public event EventHandler ConnectClicked;

        public bool IsSimulated { get; private set; }
        public ObservableCollection<InstrumentViewModel> Instruments { get; private set; }
        public InstrumentViewModel SelectedInstrument { get; set; }

        public ICommand ConnectCommand
        {
            get
            {
                return _connectCommand ?? (_connectCommand = new RelayCommand(
                    param => ConnectClicked?.Invoke(this, EventArgs.Empty), param => SelectedInstrument != null));
            }
        }

        public void AddInstrumentClassFilter(string instrumentClass)
        {
            _instrumentClassFilters.Add(instrumentClass);
            if (IsSimulated)
            {
                var resource = new InstrumentResource { ResourceDescriptor = "SIM::" + instrumentClass + "::INSTR" };
                Instruments.Add(new InstrumentViewModel { Model = new InstrumentListItemModel { RelatedResources = new List<InstrumentResource> { resource } } });
            }
        }

        public void Destroy()
        {
            _instrumentClassFilters.Clear();
            Instruments.Clear();
            SelectedInstrument = null;
        }
    }

    /// <summary>The suite's instrument connection view, plain: the instruments found and a Connect button.</summary>
    public class InstrumentConnectionView : UserControl
    {
        public InstrumentConnectionView()
        {
            Background = SystemColors.WindowBrush;
            var list = new ListBox { DisplayMemberPath = "Model.RelatedResources[0].ResourceDescriptor", MinHeight = 100 };
            list.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Instruments"));
            list.SetBinding(Selector.SelectedItemProperty, new Binding("SelectedInstrument") { Mode = BindingMode.TwoWay });
            var connect = new Button { Content = "Connect", MinWidth = 80, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0) };
            connect.SetBinding(ButtonBase.CommandProperty, new Binding("ConnectCommand"));
            var panel = new StackPanel { Margin = new Thickness(12), MaxWidth = 480, VerticalAlignment = VerticalAlignment.Center };
            panel.Children.Add(new TextBlock { Text = "Instruments" });
            panel.Children.Add(list);
            panel.Children.Add(connect);
            Content = panel;
        }
    }

    /// <summary>Which export targets the bottom ribbon's export button shows and enables.</summary>
    public class BottomRibbonExportOptions
    {
        public bool ScreenShot { get; set; }
        public bool ScreenShot_File { get; set; }
        public bool ScreenShot_Email { get; set; }
        public bool ScreenShot_Word { get; set; }
        public bool Data { get; set; }
        public bool Word { get; set; }
        public bool WordEnabled { get; set; }
        public bool Excel { get; set; }
        public bool ExcelEnabled { get; set; }
        public bool CSV { get; set; }
        public bool CSVEnabled { get; set; }
        public bool HDF5 { get; set; }
        public bool Matlab { get; set; }
        public bool MatlabEnabled { get; set; }
        public bool Midas { get; set; }
        public bool MidasEnabled { get; set; }
        public bool Measurements { get; set; }
    }
}
