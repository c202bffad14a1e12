/*
 * Backs an export button whose pop-up lists screenshot, data and measurement targets. Assigning a
 * BottomRibbonExportOptions object to ExportOptions drives ConsumeExportOptions. That method shows
 * or collapses each section, target and separator and sets each target's enabled state from the
 * options. PopulateExportOfficeOptions then runs on every assignment and can only switch targets
 * off, when Utility reports Word or Excel missing or MIDASServices reports no login. Dropping a
 * drag onto a button runs that button's command, and visual states give hover feedback during the
 * drag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Keysight.BenchVue.Common.UI.Controls;
using Microsoft.Practices.Unity;
using Keysight.BenchVue.Common.Services.MidasServices;
using CommonStrings = Keysight.BenchVue.Common.Resources.Resources.CommonStrings;
using Keysight.BenchVue.Common.TypeSystem;

namespace Keysight.BenchVue.Common.ApplicationBase.View.BottomRibbon
{
   public partial class BottomRibbonExportButton : UserControl
   {

      public static readonly DependencyProperty ExportPopUpBeforeItemsContentProperty =
          DependencyProperty.Register("ExportPopUpBeforeItemsContent", typeof(UIElement), typeof(BottomRibbonExportButton),
             new PropertyMetadata(null));
      public UIElement ExportPopUpBeforeItemsContent
      {
         get { return (UIElement)GetValue(ExportPopUpBeforeItemsContentProperty); }
         set { SetValue(ExportPopUpBeforeItemsContentProperty, value); }
      }

      public static readonly DependencyProperty ExportPopUpAfterItemsContentProperty =
          DependencyProperty.Register("ExportPopUpAfterItemsContent", typeof(UIElement), typeof(BottomRibbonExportButton),
             new PropertyMetadata(null));
      public UIElement ExportPopUpAfterItemsContent
      {
         get
         {
            return (UIElement)GetValue(ExportPopUpAfterItemsContentProperty);
         }
         set
         {
            SetValue(ExportPopUpAfterItemsContentProperty, value);
         }
      }

      public BottomRibbonExportButton()
      {
         InitializeComponent();
      }
      /// <summary>
      /// Puts the dragged-over button in its MouseOver visual state. Button_Drop_1 and
      /// Button_DragLeave return it to Normal, so every drag ends with the button reset.
      /// </summary>
      protected void Button_DragOver_1(object sender, DragEventArgs e)
      {
         Button button = sender as Button;
         VisualStateManager.GoToState(button, "MouseOver", true);
      }

      /// <summary>
      /// The button has gotten a drop
      /// </summary>
      protected void Button_Drop_1(object sender, DragEventArgs e)
      {
         Button button = sender as Button;
         VisualStateManager.GoToState(button, "Normal", true);
         // A drop acts like a click: the button's own command runs with its CommandParameter. The
         // dropped data in e is not read here.
         button.Command.Execute(button.CommandParameter);

      }

      /// <summary>
      /// DRag has left the button without a drop
      /// </summary>
      protected void Button_DragLeave(object sender, DragEventArgs e)
      {
         Button button = sender as Button;
         VisualStateManager.GoToState(button, "Normal", true);
      }

      protected void Button_MouseEnter(object sender, MouseEventArgs e)
      {

      }

      protected void ExportPopUpCompact_MouseEnter(object sender, MouseEventArgs e)
      {
      }

      public static readonly DependencyProperty ExportOptionsProperty =
        DependencyProperty.Register("ExportOptions", typeof(BottomRibbonExportOptions), typeof(BottomRibbonExportButton),
           new UIPropertyMetadata(null, HandleExportOptionsChanged));
      public BottomRibbonExportOptions ExportOptions
      {
         get { return (BottomRibbonExportOptions)GetValue(ExportOptionsProperty); }
         set { SetValue(ExportOptionsProperty, value); }
      }

      /// <summary>
      /// Static callback for ExportOptions. Assigning null still reaches ConsumeExportOptions,
      /// which then skips the visibility pass and only re-runs the availability checks.
      /// </summary>
      public static void HandleExportOptionsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
      {
         BottomRibbonExportButton exportButton = obj as BottomRibbonExportButton;
         exportButton.ConsumeExportOptions(args.NewValue as BottomRibbonExportOptions);
      }

      public void ConsumeExportOptions(BottomRibbonExportOptions options)
      {
         if (options != null)
         {
            Visibility visible = Visibility.Visible;
            Visibility notvisible = Visibility.Collapsed;
            int rowcounter = 1;
            
            ScreenshotPanel.Visibility = options.ScreenShot ? visible : notvisible;
            if (options.ScreenShot == false) rowcounter++;
            DataPanel.Visibility = options.Data ? visible : notvisible;
            if (options.Data == false) rowcounter++;
            MeasurementsPanel.Visibility = options.Measurements ? visible : notvisible;
            if (options.Measurements == false) rowcounter++;


            Screenshot_File.Visibility = options.ScreenShot_File ? visible : notvisible;
            Screenshot_Email.Visibility = options.ScreenShot_Email ? visible : notvisible;
            // Screenshot_Word is shown by ScreenShot_Word but enabled by WordEnabled, the same
            // flag that enables Data_Word, so one setting greys out both Word targets.
            Screenshot_Word.Visibility = options.ScreenShot_Word ? visible : notvisible;

            Data_Word.Visibility = options.Word ? visible : notvisible;
            Data_Word.IsEnabled = options.WordEnabled ? true : false;
            Screenshot_Word.IsEnabled = options.WordEnabled ? true : false;
            Data_Excel.Visibility = options.Excel ? visible : notvisible;
            Data_Excel.IsEnabled = options.ExcelEnabled ? true : false;
            Data_CSV.Visibility = options.CSV ? visible : notvisible;
            Data_CSV.IsEnabled = options.CSVEnabled ? true : false;
            // Data_HDF5 gets only a visibility here; its IsEnabled is never set, so it keeps its
            // current enabled state.
            Data_HDF5.Visibility = options.HDF5 ? visible : notvisible;
            Data_Matlab.Visibility = options.Matlab ? visible : notvisible;
            Data_Matlab.IsEnabled = options.MatlabEnabled ? true : false;

            Data_Midas.Visibility = options.Midas ? visible : notvisible;
            Data_Midas.IsEnabled = options.MidasEnabled ? true : false;

            // A data target counts when its visibility flag is set, whatever its enabled flag
            // says.
            bool data = options.Word || options.Excel || options.CSV || options.HDF5 || options.Matlab || options.Midas;
            // Separators appear only between two visible sections. For example, ScreenShot true,
            // every data flag false and Measurements true gives DataLine collapsed and MeasureLine
            // visible: one line between screenshots and measurements.
            if(options.ScreenShot && data)
            {
               DataLine.Visibility = visible;
            }
            else
            {
               DataLine.Visibility = notvisible;
            }

            if((options.ScreenShot || data) && options.Measurements)
            {
               MeasureLine.Visibility = visible;
            }
            else
            {
               MeasureLine.Visibility = notvisible;
            }            
         }

         // This runs even when options is null, so it checks the targets' current enabled states.
         PopulateExportOfficeOptions();         
      }

      /// <summary>
      /// Only ever turns targets off. A target already disabled by the options is not checked
      /// again, and a target enabled by the options stays enabled only if its dependency is
      /// available. The Word check is called once per Word button, so it can run twice per call.
      /// </summary>
      protected void PopulateExportOfficeOptions()
      {
         if (Data_Word.IsEnabled == true)
         {
            if (Utility.IsMSOfficeWordInstalled() == false)
            {
               Data_Word.IsEnabled = false;
            }
         }

         if (Screenshot_Word.IsEnabled == true)
         {
            if (Utility.IsMSOfficeWordInstalled() == false)
            {
               Screenshot_Word.IsEnabled = false;
            }
         }

         if (Data_Excel.IsEnabled == true)
         {
            if (Utility.IsMSOfficeExcelInstalled() == false)
            {
               Data_Excel.IsEnabled = false;
            }
         }

         if (Data_Midas.IsEnabled == true)
         {
            // IsLoginSucess is read only when the options are applied. A later login does not
            // re-enable Data_Midas until ExportOptions changes to another value, because the
            // callback fires only on a change.
            if (MIDASServices.IsLoginSucess==false)
            {
               Data_Midas.IsEnabled = false;
            }
         }
      }

      /// <summary>
      /// The default text is read from CommonStrings once, when the class's static fields are
      /// initialized, so it reflects the resource culture at that moment. A binding or explicit
      /// value replaces it.
      /// </summary>
      public static readonly DependencyProperty ScreenShotsStringProperty =
           DependencyProperty.Register("ScreenShotsString", typeof(string), typeof(BottomRibbonExportButton),
           new UIPropertyMetadata(CommonStrings.CommonUIBottomRibbonScreenShots));
      public string ScreenShotsString
      {
         get { return (string)GetValue(ScreenShotsStringProperty); }
         set { SetValue(ScreenShotsStringProperty, value); }
      }

      public static readonly DependencyProperty DataStringProperty =
           DependencyProperty.Register("DataString", typeof(string), typeof(BottomRibbonExportButton),
           new UIPropertyMetadata(CommonStrings.CommonUIBottomRibbonData));
      public string DataString
      {
         get { return (string)GetValue(DataStringProperty); }
         set { SetValue(DataStringProperty, value); }
      }

      public static readonly DependencyProperty MeasurementsStringProperty =
           DependencyProperty.Register("MeasurementsString", typeof(string), typeof(BottomRibbonExportButton),
           new UIPropertyMetadata(CommonStrings.CommonUIBottomRibbonMeasurements));
      public string MeasurementsString
      {
         get { return (string)GetValue(MeasurementsStringProperty); }
         set { SetValue(MeasurementsStringProperty, value); }
      }

      /// <summary>
      /// Plain CLR getters read the resource on each call but raise no change notification, so a
      /// binding to them picks up new text only when it re-reads the property.
      /// </summary>
      public string MatlabExportString
      {
         get { return CommonStrings.LBL_MATLAB; }
      }
      public string ExcelExportString
      {
         get { return CommonStrings.LBL_Excel; }
      }
      public string WordExportString
      {
         get { return CommonStrings.LBL_Word; }
      }
      public string CSVExportString
      {
         get { return CommonStrings.LBL_CSV; }
      }
      public string HDF5ExportString
      {
         get { return CommonStrings.LBL_HDF5; }
      }

      public string MicrosoftString
      {
         get { return CommonStrings.LBL_Microsoft; }
      }
   }
}
