// Stand-in for the suite's chart control (Keysight.BenchVue.Common.ChartControl and its View/ViewModel
// composites): the chart keeps its objects, X window and settings, and asks its owner for the data of
// the window (UpdateTraceDataFromDataSourceCustom). It draws nowhere, so it is always ready and a
// redraw does nothing.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Keysight.BenchVue.Common.TypeSystem;

namespace Keysight.BenchVue.Common.ChartControl
{
    public enum ChartVerticalScaleChangeBehavior
    {
        DoNotRemeasureDuringManualChanges
    }

    public class ChartObjectData
    {
        public List<Point> DataPoints { get; set; }
    }

    public class ChartObject
    {
        public ChartObject()
        {
            Data = new ChartObjectData();
        }

        public string Key { get; set; }
        public string Label { get; set; }
        public string Description { get; set; }
        public bool IsVisible { get; set; }
        public Brush Brush { get; set; }
        public string UnitSymbol { get; set; }
        public int Precision { get; set; }
        public ChartObjectData Data { get; private set; }
    }

    public class BaseChartComponent
    {
        /// <summary>The plot's width in pixels; there is no plot here to measure.</summary>
        private const double PlotWidth = 1000;
        private double startX;

        public BaseChartComponent()
        {
            ChartObjects = new List<ChartObject>();
            SpanX = 10;
        }

        public event EventHandler<UpdateTraceDataFromDataSourceEventArgs> UpdateTraceDataFromDataSourceCustom;
        public event EventHandler<VerticalOffsetChangedEventArgs> VerticalOffsetChanged;
        public event EventHandler<VerticalScaleChangedEventArgs> VerticalScaleChanged;
        public event EventHandler ClipboardSaveEvent;

        public bool IsInitialized { get { return true; } }
        public bool IsLoaded { get { return true; } }
        public List<ChartObject> ChartObjects { get; private set; }
        public DateTime RealTimeClockStartTime { get; set; }
        public double SpanX { get; set; }
        public double DataStartX { get; set; }
        public double DataEndX { get; set; }
        public ChartVerticalScaleChangeBehavior VerticalScaleBehavior { get; set; }
        public bool IsMouseCursorTraceLabelVisible { get; set; }
        public bool IsOverloadMessageTextBlockVisible { get; set; }
        public string FileSaveInitialDirectory { get; set; }
        public List<MeasurmentSpecialValueDouble> MeasurementSpecialValues { get; set; }

        /// <summary>The scales a trace can take, largest first.</summary>
        public double[] VerticalScales
        {
            get { return new[] { 1000, 500, 200, 100, 50, 20, 10, 5, 2, 1, 0.5, 0.2, 0.1, 0.05, 0.02, 0.01, 0.005, 0.002, 0.001 }; }
        }

        public void SetStartX(double x)
        {
            startX = x;
        }

        /// <summary>Fits the X window to the data (when x), then asks for the window's data.</summary>
        public void AutoScale(bool x = true, bool y = true)
        {
            if (x)
            {
                startX = DataStartX;
                SpanX = DataEndX - DataStartX;
            }
            UpdateTraceDataFromDataSource();
        }

        public void UpdateTraceDataFromDataSource()
        {
            if (UpdateTraceDataFromDataSourceCustom != null)
            {
                UpdateTraceDataFromDataSourceCustom(this, new UpdateTraceDataFromDataSourceEventArgs(startX, SpanX, SpanX / PlotWidth));
            }
        }

        public void Update()
        {
        }

        public void UpdateOnChartObjectsChanged()
        {
        }
    }

    public class UpdateTraceDataFromDataSourceEventArgs : EventArgs
    {
        public UpdateTraceDataFromDataSourceEventArgs(double startX, double spanX, double spanXPerPixel)
        {
            StartX = startX;
            SpanX = spanX;
            SpanXPerPixel = spanXPerPixel;
        }

        public double StartX { get; private set; }
        public double SpanX { get; private set; }
        public double SpanXPerPixel { get; private set; }
    }

    public class VerticalScaleChangedEventArgs : EventArgs
    {
        public ChartObject ChartObject { get; set; }
        public double Scale { get; set; }
    }

    public class VerticalOffsetChangedEventArgs : EventArgs
    {
        public ChartObject ChartObject { get; set; }
        public double Offset { get; set; }
    }

    public class IsOnChangedEventArgs : EventArgs
    {
        public IsOnChangedEventArgs(bool isOn)
        {
            IsOn = isOn;
        }

        public bool IsOn { get; private set; }
    }

    public class ScaleChangedEventArgs : EventArgs
    {
    }
}

namespace Keysight.BenchVue.Common.ChartControl.View.Composite
{
    /// <summary>The data log chart's view; drawing is the suite's, so it shows nothing.</summary>
    public class DatalogChartCommon : System.Windows.Controls.Control
    {
    }
}

namespace Keysight.BenchVue.Common.ChartControl.ViewModel.Composite
{
    using System.Collections.ObjectModel;

    public class DatalogChartCommonViewModel
    {
        public DatalogChartCommonViewModel()
        {
            ChartReference = new BaseChartComponent();
        }

        public BaseChartComponent ChartReference { get; private set; }
        public string AcquisitionProgressBarText { get; set; }
        public int AcquisitionProgressBarValue { get; set; }
        public bool IsAutoScrollToolOn { get; private set; }
        public bool IsAutoScrollAutoScaleXOn { get; private set; }
        public bool IsAutoScrollAutoScaleYOn { get; private set; }

        /// <summary>A data log chart scrolls with new data and scales Y to it.</summary>
        public void InitDefaultDatalog()
        {
            IsAutoScrollToolOn = true;
            IsAutoScrollAutoScaleYOn = true;
        }

        /// <summary>The chart is set up when it is made.</summary>
        public void SetupChart()
        {
        }

        public void SetIsAutoScrollToolOnToView_ControlAndChart(bool isOn)
        {
            IsAutoScrollToolOn = isOn;
        }

        public void SetIsAutoScrollAutoScaleYOnToView_ControlAndChart(bool isOn)
        {
            IsAutoScrollAutoScaleYOn = isOn;
        }
    }

    public class ScaleViewModel
    {
        public ScaleViewModel(double value)
        {
            Value = value;
        }

        public double Value { get; private set; }
    }

    public enum ChannelScaleOffsetInteractionMode
    {
    }

    /// <summary>A trace's on/off switch, label and vertical scale and offset controls.</summary>
    public class ChannelScaleOffsetViewModel : ViewModelBase
    {
        protected bool _IsNumericAdjustmentVisible;
        private bool isOn;
        private double verticalScale;
        private double verticalOffset;

        public event EventHandler<IsOnChangedEventArgs> IsOnChanged;
        public event EventHandler<ScaleChangedEventArgs> ScaleChanged;

        public ChannelScaleOffsetInteractionMode InteractionMode { get; set; }
        public BaseChartComponent Chart { get; set; }
        public string ChartObjectKey { get; set; }
        public string Label { get; set; }
        public Visibility LabelVisibility { get; set; }
        public string UnitSymbol { get; set; }
        public string ValueLabel { get; set; }
        public Brush Brush { get; set; }
        public ObservableCollection<ScaleViewModel> VerticalScaleItems { get; set; }
        public List<ScaleViewModel> OriginalScaleItems { get; set; }
        public double VerticalScaleDefaultValue { get; set; }
        public double VerticalScaleMinValue { get; set; }
        public double VerticalScaleMaxValue { get; set; }

        /// <summary>Switching the trace on or off raises IsOnChanged.</summary>
        public bool IsOn
        {
            get { return isOn; }
            set
            {
                SetIsOnToView_Control(value);
                if (IsOnChanged != null)
                {
                    IsOnChanged(this, new IsOnChangedEventArgs(value));
                }
            }
        }

        public void SetIsOnToView_Control(bool value)
        {
            isOn = value;
            RaiseChanged(() => IsOn);
        }

        /// <summary>Also shows or hides the trace's chart object.</summary>
        public void SetIsOnToView_ControlAndChart(bool value)
        {
            SetIsOnToView_Control(value);
            ChartObject chartObject = Chart.ChartObjects.Find(o => o.Key == ChartObjectKey);
            if (chartObject != null)
            {
                chartObject.IsVisible = value;
            }
        }

        public void SetVerticalScaleToView_Control(ScaleViewModel scale)
        {
            verticalScale = scale.Value;
        }

        public void SetVerticalScaleToView_Control_CustomValue(double scale)
        {
            verticalScale = scale;
        }

        public void SetVerticalOffsetToView_Control(double offset)
        {
            verticalOffset = offset;
        }

        protected void OnLanguageChanged()
        {
            OnPropertyChanged(string.Empty);
        }
    }
}
