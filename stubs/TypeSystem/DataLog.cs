// Stand-in for the suite's TypeSystem helpers the data log uses (Keysight.BenchVue.Common.TypeSystem):
// trace descriptions, measurement value formatting with special values, and a scope that runs code in
// the main thread's UI culture.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Keysight.BenchVue.Common.Resources.Resources;

namespace Keysight.BenchVue.Common.TypeSystem
{
    public enum TracePointType
    {
        Standard,
        Time
    }

    public enum TraceTimeFormat
    {
        HMS
    }

    public enum MeasDataType
    {
        Real64
    }

    public class TraceAxisInfo
    {
        internal readonly TracePointType PointType;
        internal readonly string Label;
        internal readonly string UnitLabel;

        public TraceAxisInfo(TracePointType pointType, string label, string unitLabel, bool isIndependent = false, TraceTimeFormat timeFormat = TraceTimeFormat.HMS)
        {
            PointType = pointType;
            Label = label;
            UnitLabel = unitLabel;
        }
    }

    public class TraceInfo
    {
        internal readonly string Name;
        internal readonly TraceAxisInfo XAxis;
        internal readonly TraceAxisInfo YAxis;

        public TraceInfo(string name, MeasDataType dataType, TraceAxisInfo xAxis, TraceAxisInfo yAxis)
        {
            Name = name;
            XAxis = xAxis;
            YAxis = yAxis;
        }
    }

    /// <summary>A value shown as text instead of a number.</summary>
    public class MeasurmentSpecialValueDouble
    {
        public double Value { get; set; }
        public string DisplayString { get; set; }
    }

    public static class FormatUtilities
    {
        public static List<MeasurmentSpecialValueDouble> GenerateSpecialValues()
        {
            return new List<MeasurmentSpecialValueDouble>
            {
                new MeasurmentSpecialValueDouble { Value = double.PositiveInfinity, DisplayString = CommonStrings.MeasurementSpecialValuePositiveInfinity },
                new MeasurmentSpecialValueDouble { Value = double.NegativeInfinity, DisplayString = CommonStrings.MeasurementSpecialValueNegativeInfinity }
            };
        }

        /// <summary>A special value's text, else the value to precision significant digits and, when includeUnits, the units.</summary>
        public static string FormatNumber(double value, int precision, bool useEngineeringPrefix, string units, bool includeUnits,
            bool separateUnits, bool padToPrecision, List<MeasurmentSpecialValueDouble> specialValues)
        {
            MeasurmentSpecialValueDouble special = specialValues == null ? null : specialValues.FirstOrDefault(s => s.Value == value);
            if (special != null)
            {
                return special.DisplayString;
            }
            string text = value.ToString("G" + precision, CultureInfo.CurrentCulture);
            return includeUnits && !string.IsNullOrEmpty(units) ? text + " " + units : text;
        }
    }

    /// <summary>Runs the using block in the main thread's UI culture.</summary>
    public sealed class ChangeUICultureToMainThreadHelper : IDisposable
    {
        private readonly CultureInfo previous = Utility.SetThreadUICultureToMainThreadCulture();

        public void Dispose()
        {
            Thread.CurrentThread.CurrentUICulture = previous;
        }
    }
}
