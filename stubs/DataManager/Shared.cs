// Stand-in for the Data Manager's shared types (Keysight.BenchVue.DataManagerShared): the handles of
// datasets, data and variables, metadata bundles and their metadata kinds, units, the spoolable data
// arrays and data items that carry samples, and the export status notification. Handles hold their
// content here, so a handle is the stored object itself (see DataManagerClientProxy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Keysight.BenchVue.DataManagerShared
{
    public abstract class BVHandle
    {
        [JsonProperty] public string Name { get; internal set; }
        [JsonProperty] internal BVDataBundle Metadata = new BVDataBundle();
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class DatasetHandle : BVHandle
    {
        [JsonProperty] internal List<DataHandle> Data = new List<DataHandle>();
        [JsonProperty] internal List<VarHandle> Variables = new List<VarHandle>();
        internal string FilePath;
        internal volatile int PercentComplete = 100;
        internal Exception RestoreError;
        internal volatile bool RestoreAborted;
    }

    /// <summary>One named column of samples: file times (the Time axis) or measured values.</summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class DataHandle : BVHandle
    {
        [JsonProperty] internal List<long> Longs = new List<long>();
        [JsonProperty] internal List<double> Doubles = new List<double>();
    }

    /// <summary>A variable: dependent data over its independent (Time) data.</summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class VarHandle : BVHandle
    {
        [JsonProperty] internal DataHandle Independent;
        [JsonProperty] internal DataHandle Dependent;
        [JsonProperty] internal string Preview;
    }

    /// <summary>Metadata items, or the independent or dependent data of a calculated result.</summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class BVDataBundle : IEnumerable<BVMetadata>
    {
        [JsonProperty] internal List<BVMetadata> Items = new List<BVMetadata>();
        internal BVDataItem Data;

        /// <summary>Adds the item, replacing one of the same kind (or the same custom name).</summary>
        public void Add(BVMetadata item)
        {
            Items.RemoveAll(m => m.Key == item.Key);
            Items.Add(item);
        }

        public bool ContainsMetadata<T>() where T : BVMetadata { return Items.OfType<T>().Any(); }
        public T Get<T>() where T : BVMetadata { return Items.OfType<T>().First(); }
        public bool ContainsKey(string key) { return Items.Any(m => m.Key == key); }
        public BVMetadata GetValue(string key) { return Items.First(m => m.Key == key); }
        public BVDataItem GetData() { return Data; }

        public IEnumerator<BVMetadata> GetEnumerator() { return Items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public abstract class BVMetadata
    {
        internal virtual string Key { get { return GetType().Name; } }
        internal abstract object Data { get; }
    }

    public abstract class BVMetadata<TSelf, T> : BVMetadata where TSelf : BVMetadata<TSelf, T>, new()
    {
        [JsonProperty] public T Value { get; internal set; }
        internal override object Data { get { return Value; } }

        public static TSelf CreateInstance(T value) { return new TSelf { Value = value }; }
    }

    /// <summary>Metadata that an app names itself; the name is its key in the bundle.</summary>
    public abstract class CustomMetadata<TSelf, T> : BVMetadata<TSelf, T> where TSelf : CustomMetadata<TSelf, T>, new()
    {
        [JsonProperty] internal string Name;
        internal override string Key { get { return Name; } }

        public static TSelf CreateCustomMetadata(string name, T value)
        {
            TSelf item = CreateInstance(value);
            item.Name = name;
            return item;
        }
    }

    public class StartTime : BVMetadata<StartTime, DateTime> { }
    public class StopTime : BVMetadata<StopTime, DateTime> { }
    public class ApplicationID : BVMetadata<ApplicationID, string> { }
    public class InstrumentAddress : BVMetadata<InstrumentAddress, string> { }
    public class InstrumentModel : BVMetadata<InstrumentModel, string> { }
    public class InstrumentSerialNo : BVMetadata<InstrumentSerialNo, string> { }
    public class InstrumentFirmwareVersion : BVMetadata<InstrumentFirmwareVersion, string> { }
    public class AxisLabel : BVMetadata<AxisLabel, string> { }
    public class TraceID : BVMetadata<TraceID, string> { }
    public class CustomStringMetadata : CustomMetadata<CustomStringMetadata, string> { }
    public class CustomLongMetadata : CustomMetadata<CustomLongMetadata, long> { }
    public class CustomDoubleMetadata : CustomMetadata<CustomDoubleMetadata, double> { }

    public class AxisUnit : BVMetadata<AxisUnit, UnitEnum>
    {
        public Units.UnitsSingle Unit { get { return new Units.UnitsSingle(Value, 1.0); } }
    }

    public class TraceType : BVMetadata
    {
        public enum TraceTypeEnum
        {
            Continuous
        }

        [JsonProperty] public TraceTypeEnum Value { get; internal set; }
        internal override object Data { get { return Value; } }

        public static TraceType CreateInstance(TraceTypeEnum value) { return new TraceType { Value = value }; }
    }

    public enum UnitEnum
    {
        VAL_UNIT_UNDEFINED,
        VAL_UNIT_S,
        VAL_UNIT_V
    }

    /// <summary>The unit of a trace's values, kept in its metadata.</summary>
    public abstract class Units : BVMetadata
    {
        public UnitEnum unit;
        internal override string Key { get { return "Units"; } }
        internal override object Data { get { return GetAbbreviatedDisplayString(); } }

        public string GetAbbreviatedDisplayString(int index = 0)
        {
            return unit == UnitEnum.VAL_UNIT_S ? "s" : unit == UnitEnum.VAL_UNIT_V ? "V" : "";
        }

        public override string ToString() { return GetAbbreviatedDisplayString(); }

        public class UnitsSingle : Units
        {
            [JsonProperty] internal double multiplier;

            public UnitsSingle(UnitEnum unit, double multiplier)
            {
                this.unit = unit;
                this.multiplier = multiplier;
            }
        }
    }

    public class DataManagerException : Exception
    {
        public enum ErrorNumberEnum
        {
            FileOpen
        }

        public DataManagerException(ErrorNumberEnum errorNumber, string message)
            : base(message)
        {
            ErrorNumber = errorNumber;
        }

        public ErrorNumberEnum ErrorNumber { get; private set; }
    }

    public interface ISpoolableDataArray<T> : IEnumerable<T>
    {
        T this[long index] { get; set; }
    }

    /// <summary>Grows as it is written, so the capacity is only a hint.</summary>
    public class SpoolableArrayBase<T> : ISpoolableDataArray<T>
    {
        internal readonly List<T> Items;

        internal SpoolableArrayBase(IEnumerable<T> items) { Items = new List<T>(items); }

        public T this[long index]
        {
            get { return Items[(int)index]; }
            set
            {
                while (Items.Count <= index)
                {
                    Items.Add(default(T));
                }
                Items[(int)index] = value;
            }
        }

        public IEnumerator<T> GetEnumerator() { return Items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class SpoolableDataArray<T> : SpoolableArrayBase<T>
    {
        internal SpoolableDataArray(IEnumerable<T> items) : base(items) { }
    }

    public static class SpoolableArrayFactory<T>
    {
        public static ISpoolableDataArray<T> CreateWithCapacity(long capacity)
        {
            return new SpoolableDataArray<T>(new List<T>((int)capacity));
        }
    }

    /// <summary>A run of samples, of longs (file times, indices) or of doubles.</summary>
    public class BVDataItem
    {
        internal readonly IList Items;

        internal BVDataItem(IList items) { Items = items; }

        public static BVDataItem CreateDataItem<T>(ISpoolableDataArray<T> data) { return new BVDataItem(data.ToList()); }

        public int NumElements { get { return Items.Count; } }
        public long GetItemAsLong(int index) { return Convert.ToInt64(Items[index]); }
        public double GetItemAsDouble(int index) { return Convert.ToDouble(Items[index]); }
    }

    public class BVMultidimensionalDataReadOnly
    {
        public BVDataBundle IndependentData { get; internal set; }
        public BVDataBundle DependentData { get; internal set; }
    }

    public class HeaderElement
    {
        internal readonly string Text;
        internal readonly bool IsBold;

        public HeaderElement(string text, bool isBold)
        {
            Text = text;
            IsBold = isBold;
        }
    }

    /// <summary>A row of an export header: an element and its values (an empty row has neither).</summary>
    public class HeaderRow
    {
        internal readonly HeaderElement Element;
        internal readonly object[] Values;

        public HeaderRow(HeaderElement element = null, params object[] values)
        {
            Element = element;
            Values = values;
        }
    }

    public enum ExportActionEnum
    {
        ExportStarted,
        ExportInProgress,
        ExportCompleted,
        ExportCancelled,
        ExportError
    }

    public class BVExportStatusNotification
    {
        public BVExportStatusNotification(ExportActionEnum status, bool isGlobalExport, string message)
        {
            Status = status;
            Message = message;
        }

        public ExportActionEnum Status { get; private set; }
        public string Message { get; private set; }
        public int PercentageComplete { get; set; }
        public Exception ExceptionInfo { get; set; }
    }
}
