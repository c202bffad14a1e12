// Stand-in for the suite's UI controls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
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

    /// <summary>The suite's dialog window; its button row is the suite's, here only its properties.</summary>
    public class BenchVueDialogWindow : Window
    {
        public static readonly DependencyProperty HelpCommandProperty = DependencyProperty.Register("HelpCommand", typeof(ICommand), typeof(BenchVueDialogWindow));

        public BenchVueDialogButtonOptions BenchVueDialogButton { get; set; }
        public bool HelpButtonVisible { get; set; }

        /// <summary>Asks the question in a message box; true for Yes (or OK).</summary>
        public static bool ShowDialog(string title, string message, BenchVueDialogButtonOptions buttons, bool isPoppedIn)
        {
            MessageBoxResult result = MessageBox.Show(message, title,
                buttons == BenchVueDialogButtonOptions.YesNo ? MessageBoxButton.YesNo : MessageBoxButton.OKCancel);
            return result == MessageBoxResult.Yes || result == MessageBoxResult.OK;
        }

        public bool? ShowDialogModal(bool isPoppedIn)
        {
            return ShowDialog();
        }

        public bool? ShowDialogModal(Window owner)
        {
            Owner = owner;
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

    /// <summary>The overlay a view shows over itself while it is blacked out; its look is the suite's.</summary>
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

    public class NotificationsPopup : Popup
    {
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
    /// The suite's instrument connection view model. Finding instruments is the host's: here none
    /// are found, so nothing is selected and Connect is never clicked.
    /// </summary>
    public class InstrumentConnectionHelperViewModel : ViewModelBase
    {
        private readonly List<string> _instrumentClassFilters = new List<string>();

        public InstrumentConnectionHelperViewModel(bool isSimulated)
        {
            IsSimulated = isSimulated;
        }

        public event EventHandler ConnectClicked;

        public bool IsSimulated { get; private set; }
        public InstrumentViewModel SelectedInstrument { get; set; }

        public void AddInstrumentClassFilter(string instrumentClass)
        {
            _instrumentClassFilters.Add(instrumentClass);
        }

        public void Destroy()
        {
            _instrumentClassFilters.Clear();
            SelectedInstrument = null;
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
