// Stand-in for the suite's export dialogs (Keysight.BenchVue.Common.UI.Controls): the settings an app
// gives a dialog, and plain dialogs asking for the folder and the file name of a data or screen export
// (their OK and Cancel are the dialog window's row).
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Keysight.BenchVue.Common.TypeSystem;

namespace Keysight.BenchVue.Common.UI.Controls
{
    public class GenericExportDialogSettings
    {
        public GenericExportDialogSettings()
        {
            IsExportOptionsVisible = true;
            IsIncludeSetupChkBxVisible = true;
            IsTraceSummaryVisible = true;
        }

        public bool IsExportOptionsVisible { get; set; }
        public bool IsIncludeSetupChkBxVisible { get; set; }
        public bool IsTraceSummaryVisible { get; set; }
        public Dictionary<string, object> TraceSummeryKeyValuePair { get; } = new Dictionary<string, object>();
    }

    /// <summary>The export's folder and file name; the file name comes from the app's FilenameModel.</summary>
    public class GenericExportDialogViewModel : ViewModelBase
    {
        public GenericExportDialogViewModel(AppExportContext context, GenericExportDialogSettings settings)
        {
            ExportContextObj = context;
            Settings = settings;
            SelectedImageFileType = ImageFormat.Png;
        }

        public AppExportContext ExportContextObj { get; private set; }
        public GenericExportDialogSettings Settings { get; private set; }
        public ImageFormat SelectedImageFileType { get; set; }

        private string _fileName;
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; RaiseChanged(() => FileName); }
        }

        public string ExportDirectory
        {
            get { return ExportContextObj.ExportPreferences.ExportDirectoryPath; }
            set { ExportContextObj.ExportPreferences.ExportDirectoryPath = value; }
        }

        public bool IncludeSetupInfo
        {
            get { return ExportContextObj.ExportPreferences.IsIncludeSetupInfo; }
            set { ExportContextObj.ExportPreferences.IsIncludeSetupInfo = value; }
        }

        public string FullFileName
        {
            get { return Path.Combine(ExportDirectory, FileName + Extension()); }
        }

        public void SetFilenameModel(FilenameModel filenameModel)
        {
            filenameModel.CompileFilename(true);
            FileName = filenameModel.Filename;
        }

        /// <summary>
        /// Called when the user accepts the dialog: the chosen folder is made where it is missing, and the chosen
        /// file becomes the export's file; an existing one only when the user agrees to replace it. A folder that
        /// is not a valid path is left to the exporter, which tells the user.
        /// </summary>
        public bool Accept()
        {
            if (!Utility.IsValidDirectoryPath(ExportDirectory))
            {
                return true;
            }
            Directory.CreateDirectory(ExportDirectory);
            if (File.Exists(FullFileName))
            {
                if (!BenchVueDialogWindow.ShowDialog("Export", FullFileName + " already exists. Replace it?", BenchVueDialogButtonOptions.YesNo, false))
                {
                    return false;
                }
                ExportContextObj.ExportPreferences.IsOverwriteFile = true;
            }
            ExportContextObj.ExportPreferences.FileNameWithPath = FullFileName;
            return true;
        }

        private string Extension()
        {
            switch (ExportContextObj.ExportPreferences.ExportTarget)
            {
                case BenchInteropExportTargets.Csv: return ".csv";
                case BenchInteropExportTargets.Excel:
                case BenchInteropExportTargets.ExcelSpreadsheet: return ".xlsx";
                case BenchInteropExportTargets.Docx:
                case BenchInteropExportTargets.WordDocument: return ".docx";
                case BenchInteropExportTargets.MatLab: return ".mat";
                default:
                    return SelectedImageFileType.Equals(ImageFormat.Jpeg) ? ".jpg" : SelectedImageFileType.Equals(ImageFormat.Bmp) ? ".bmp" : ".png";
            }
        }
    }

    public class GenericExportDlgView : BenchVueDialogWindow
    {
        public GenericExportDlgView(AppExportContext context, GenericExportDialogSettings settings)
        {
            ViewModel = new GenericExportDialogViewModel(context, settings);
            DataContext = ViewModel;
            SizeToContent = SizeToContent.WidthAndHeight;

            var panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(new TextBlock { Text = "Folder" });
            panel.Children.Add(Bound(new TextBox { MinWidth = 320 }, TextBox.TextProperty, "ExportDirectory"));
            panel.Children.Add(new TextBlock { Text = "File name" });
            panel.Children.Add(Bound(new TextBox(), TextBox.TextProperty, "FileName"));
            if (settings.IsExportOptionsVisible && settings.IsIncludeSetupChkBxVisible)
            {
                panel.Children.Add(Bound(new CheckBox { Content = "Include setup" }, CheckBox.IsCheckedProperty, "IncludeSetupInfo"));
            }
            if (settings.IsTraceSummaryVisible)
            {
                foreach (KeyValuePair<string, object> entry in settings.TraceSummeryKeyValuePair)
                {
                    panel.Children.Add(new TextBlock { Text = entry.Key + " " + entry.Value });
                }
            }
            Content = panel;
        }

        public GenericExportDialogViewModel ViewModel { get; private set; }

        protected override bool OnOK()
        {
            return ViewModel.Accept();
        }

        public void SetOwner(bool isPoppedIn)
        {
            if (!isPoppedIn && Application.Current != null)
            {
                Owner = Application.Current.MainWindow;
            }
        }

        private static FrameworkElement Bound(FrameworkElement element, DependencyProperty property, string path)
        {
            element.SetBinding(property, new Binding(path) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            return element;
        }
    }

    public class GenericDataExportDlgView : GenericExportDlgView
    {
        public GenericDataExportDlgView(AppExportContext context, GenericExportDialogSettings settings)
            : base(context, settings)
        {
            Title = "Export data";
        }
    }

    public class GenericScreenExportDlgView : GenericExportDlgView
    {
        public GenericScreenExportDlgView(AppExportContext context, GenericExportDialogSettings settings)
            : base(context, settings)
        {
            Title = "Export screen";
        }
    }
}
