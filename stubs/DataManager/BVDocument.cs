// Stand-in for the Data Manager's export document model (Keysight.BenchVue.DataManagerShared): a
// BVDocument is a group of layout elements (metadata rows, text, variables as columns, charts, tables,
// images) that the Data Manager renders into a file. Only the CSV rendering is here (WriteCsv).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace Keysight.BenchVue.DataManagerShared
{
    public enum LayoutOrientationEnum
    {
        Verticle,
        Horizontal,
        vertical
    }

    public enum FileExportTypeEnum
    {
        Csv,
        Excel,
        MatLab,
        WordDocument
    }

    public enum TimeFormat
    {
        IsoDateFormat
    }

    public class LayoutElementFormator
    {
        public Font ItemFont { get; set; }
    }

    public abstract class LayoutElement
    {
        public string Name { get; set; }
        public LayoutOrientationEnum Orientation { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
    }

    public class GroupLayout : LayoutElement
    {
        internal readonly List<LayoutElement> Elements = new List<LayoutElement>();

        public GroupLayout(string name)
        {
            Name = name;
        }

        public void Add(LayoutElement element)
        {
            Elements.Add(element);
        }
    }

    public class BVDocument : GroupLayout
    {
        internal readonly string FileName;
        internal readonly FileExportTypeEnum Type;
        internal readonly bool Overwrite;

        public BVDocument(string uniqueId, string fileNameWithPath, FileExportTypeEnum type, bool overwrite)
            : base(uniqueId)
        {
            FileName = fileNameWithPath;
            Type = type;
            Overwrite = overwrite;
            ColumnSeperator = ",";
        }

        public string ColumnSeperator { get; set; }
        public LayoutElementFormator Formator { get; set; }
        public bool OpenDocAfterExporting { get; set; }
        public string FooterMessage { get; set; }

        /// <summary>Writes the elements top to bottom, the cells of a row split by the column separator.</summary>
        internal void WriteCsv(TextWriter writer, GroupLayout group, CancellationToken token)
        {
            foreach (LayoutElement element in group.Elements)
            {
                if (element is GroupLayout)
                {
                    WriteCsv(writer, (GroupLayout)element, token);
                }
                else if (element is MetadataLayout)
                {
                    foreach (KeyValuePair<string, string> entry in ((MetadataLayout)element).Entries)
                    {
                        WriteRow(writer, new[] { entry.Key, entry.Value });
                    }
                }
                else if (element is TextLayout)
                {
                    TextLayout text = (TextLayout)element;
                    WriteRow(writer, string.IsNullOrEmpty(text.Text) ? new[] { text.Name } : new[] { text.Name, text.Text });
                }
                else if (element is VariableLayout)
                {
                    List<string[]> columns = ((VariableLayout)element).Columns();
                    for (int row = 0; row < columns.Max(c => c.Length); row++)
                    {
                        token.ThrowIfCancellationRequested();
                        WriteRow(writer, columns.Select(c => row < c.Length ? c[row] : ""));
                    }
                }
            }
        }

        private void WriteRow(TextWriter writer, IEnumerable<string> cells)
        {
            writer.WriteLine(string.Join(ColumnSeperator, cells.Select(cell =>
                cell != null && (cell.Contains(ColumnSeperator) || cell.Contains("\"") || cell.Contains("\n"))
                    ? "\"" + cell.Replace("\"", "\"\"") + "\"" : cell)));
        }

        internal static string Text(object value)
        {
            return value is DateTime
                ? ((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture)
                : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Label and value rows of a dataset's metadata, taken when the entry is added.</summary>
    public class MetadataLayout : LayoutElement
    {
        internal readonly List<KeyValuePair<string, string>> Entries = new List<KeyValuePair<string, string>>();

        public MetadataLayout(string name)
        {
            Name = name;
        }

        /// <summary>Adds the T metadata of the dataset (the custom one named key); none, no row.</summary>
        public void AddMetadata<T>(DatasetHandle dataset, string label, string key) where T : BVMetadata
        {
            T item = dataset.Metadata.OfType<T>().FirstOrDefault(m => key == null || m.Key == key);
            if (item != null)
            {
                Entries.Add(new KeyValuePair<string, string>(label, BVDocument.Text(item.Data)));
            }
        }
    }

    public class TextLayout : LayoutElement
    {
        internal readonly string Text;

        public TextLayout(string name, string text, LayoutElementFormator formator = null)
        {
            Name = name;
            Text = text;
        }
    }

    /// <summary>Variables as columns: the independent (time) column once, then one column per variable.</summary>
    public class VariableLayout : LayoutElement
    {
        private readonly List<KeyValuePair<VarHandle, string[]>> variables = new List<KeyValuePair<VarHandle, string[]>>();

        public void AddVariable(VarHandle variable, bool includeIndependent, TimeFormat timeFormat, string independentHeader,
            string[] dependentHeaders, bool isTransposed, bool isIndexed)
        {
            variables.Add(new KeyValuePair<VarHandle, string[]>(variable,
                new[] { includeIndependent ? independentHeader : null, dependentHeaders[0] }));
        }

        /// <summary>Each column with its header first.</summary>
        internal List<string[]> Columns()
        {
            var columns = new List<string[]>();
            var timeColumns = new HashSet<DataHandle>();
            foreach (KeyValuePair<VarHandle, string[]> variable in variables)
            {
                long[] times;
                double[] values;
                DataManagerClientInterface.DataManagerClientProxy.Read(variable.Key, out times, out values);
                if (variable.Value[0] != null && timeColumns.Add(variable.Key.Independent))
                {
                    columns.Add(new[] { variable.Value[0] }.Concat(times.Select(t => BVDocument.Text(DateTime.FromFileTime(t)))).ToArray());
                }
                columns.Add(new[] { variable.Value[1] }.Concat(values.Select(v => v.ToString("R", CultureInfo.InvariantCulture))).ToArray());
            }
            return columns;
        }
    }

    public class ChartLayout : LayoutElement
    {
        public ChartLayout(string name)
        {
            Name = name;
        }

        public string DataSourceName { get; set; }
        public string XAxisTitle { get; set; }
        public string YAxisTitle { get; set; }
        public Point Location { get; set; }
    }

    public class KeyValueTableLayoutEntity
    {
        internal readonly string Key;
        internal readonly string Value;

        public KeyValueTableLayoutEntity(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public bool IsBoldKey { get; set; }
    }

    public class KeyValueTableLayout : LayoutElement
    {
        public KeyValueTableLayout(string name, LayoutElementFormator formator)
        {
            Name = name;
        }

        public KeyValueTableLayoutEntity[] KeyValuesEntries { get; set; }
    }

    public class ImageLayout : LayoutElement
    {
        public ImageLayout(string name, LayoutElementFormator formator)
        {
            Name = name;
        }

        public string ImagePath { get; set; }
    }
}
