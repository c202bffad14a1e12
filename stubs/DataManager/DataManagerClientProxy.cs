// Stand-in for the suite's Data Manager server and its client proxy (Keysight.BenchVue.DataManager,
// Keysight.BenchVue.DataManagerClientInterface): a small working replacement in this process. Datasets
// are held by handle, saved to and restored from one JSON file per dataset ("<dir>\<name>.hdf5", the
// name the data log looks for), expressions are calculated on the stored samples, and CSV documents are
// exported. Excel, Word and MATLAB documents need a document renderer that is not here: their export
// is refused. The server's disk-space monitor is not here either.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.BenchVue.DataManagerShared;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Keysight.BenchVue.DataManager
{
    /// <summary>The in-process Data Manager: the datasets it holds.</summary>
    public class DataManager
    {
        internal readonly List<DatasetHandle> Datasets = new List<DatasetHandle>();

        public DataManager(bool isRemote)
        {
        }
    }
}

namespace Keysight.BenchVue.DataManagerClientInterface
{
    public static class DataManagerUtility
    {
        public static bool IsBenchVueDataset(BVDataBundle metadata, string applicationId)
        {
            return metadata.ContainsMetadata<ApplicationID>() && metadata.Get<ApplicationID>().Value == applicationId;
        }
    }

    public static class DataManagerClientProxy
    {
        private static readonly object Sync = new object();
        private static readonly JsonSerializerSettings FileSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            PreserveReferencesHandling = PreserveReferencesHandling.Objects,
            SerializationBinder = new MetadataBinder()
        };
        private static readonly Dictionary<BVDocument, CancellationTokenSource> exports = new Dictionary<BVDocument, CancellationTokenSource>();
        private static DataManager.DataManager manager = new DataManager.DataManager(false);

        public static bool IsLocalDataManagerEnabled { get { return true; } }

        public static void Init(DataManager.DataManager dataManager)
        {
            manager = dataManager;
        }

        /// <summary>Free-space reports come from the server's disk monitor, which is not here.</summary>
        public static void AddDiskSpaceUpdateCallback(Action<string, long> diskSpaceUpdate)
        {
        }

        private static string FileOf(string path, string name)
        {
            return Path.Combine(path.Replace('\\', Path.DirectorySeparatorChar), name + ".hdf5");
        }

        #region Datasets, data and variables
        public static DatasetHandle CreateDataset(string path, string name)
        {
            lock (Sync)
            {
                string file = FileOf(path, name);
                if (GetInMemoryDataset(path, name) != null)
                {
                    throw new DataManagerException(DataManagerException.ErrorNumberEnum.FileOpen, "The dataset is already open: " + file);
                }
                var dataset = new DatasetHandle { Name = Path.GetFileName(file), FilePath = file };
                manager.Datasets.Add(dataset);
                return dataset;
            }
        }

        public static DatasetHandle GetInMemoryDataset(string path, string name)
        {
            lock (Sync)
            {
                return manager.Datasets.FirstOrDefault(d => d.FilePath == FileOf(path, name));
            }
        }

        public static bool DatasetAlreadyExists(string path, string name)
        {
            return File.Exists(FileOf(path, name));
        }

        /// <summary>Drops the dataset from memory; its saved file stays.</summary>
        public static void DeleteDataset(DatasetHandle dataset)
        {
            lock (Sync)
            {
                manager.Datasets.Remove(dataset);
            }
        }

        public static DataHandle CreateData(DatasetHandle dataset, string name, bool isComplex)
        {
            var data = new DataHandle { Name = name };
            lock (Sync)
            {
                dataset.Data.Add(data);
            }
            return data;
        }

        public static VarHandle CreateVariable(DatasetHandle dataset, string name)
        {
            var variable = new VarHandle { Name = name };
            lock (Sync)
            {
                dataset.Variables.Add(variable);
            }
            return variable;
        }

        public static void AddIndependentData(VarHandle variable, DataHandle data)
        {
            variable.Independent = data;
        }

        public static void AddDependentData(VarHandle variable, DataHandle data)
        {
            variable.Dependent = data;
        }

        public static void AddMetadata(BVHandle handle, BVDataBundle metadata)
        {
            lock (Sync)
            {
                foreach (BVMetadata item in metadata.ToList())
                {
                    handle.Metadata.Add(item);
                }
            }
        }

        public static void AddMetadata(BVHandle handle, BVMetadata item)
        {
            lock (Sync)
            {
                handle.Metadata.Add(item);
            }
        }

        public static BVDataBundle GetMetadata(BVHandle handle)
        {
            return handle.Metadata;
        }

        public static DataHandle GetDataByName(DatasetHandle dataset, string name)
        {
            return dataset.Data.FirstOrDefault(d => d.Name == name);
        }

        public static List<string> GetDataList(DatasetHandle dataset)
        {
            return dataset.Data.Select(d => d.Name).ToList();
        }

        public static VarHandle GetVariableByName(DatasetHandle dataset, string name)
        {
            return dataset.Variables.FirstOrDefault(v => v.Name == name);
        }

        public static List<string> GetVariableList(DatasetHandle dataset)
        {
            return dataset.Variables.Select(v => v.Name).ToList();
        }

        /// <summary>Keeps the program that reduces the variable to its overview.</summary>
        public static void SetVariablePreview(VarHandle variable, string program)
        {
            variable.Preview = program;
        }
        #endregion

        #region Samples
        /// <summary>Appends each item to its data: file times to the Time data, values to a trace's data.</summary>
        public static void AppendDataMultipleImmediate(Dictionary<DataHandle, BVDataItem> data)
        {
            lock (Sync)
            {
                foreach (KeyValuePair<DataHandle, BVDataItem> item in data)
                {
                    if (item.Value.Items is List<long>)
                    {
                        item.Key.Longs.AddRange((List<long>)item.Value.Items);
                    }
                    else
                    {
                        item.Key.Doubles.AddRange((List<double>)item.Value.Items);
                    }
                }
            }
        }

        internal static void Read(VarHandle variable, out long[] times, out double[] values)
        {
            lock (Sync)
            {
                times = variable.Independent.Longs.ToArray();
                values = variable.Dependent.Doubles.ToArray();
            }
        }

        public static long TotalDataPoints(VarHandle variable)
        {
            lock (Sync)
            {
                return variable.Dependent.Doubles.Count;
            }
        }

        public static void GetDataAtIndex(VarHandle variable, long index, out long time, out double value)
        {
            lock (Sync)
            {
                time = variable.Independent.Longs[(int)index];
                value = variable.Dependent.Doubles[(int)index];
            }
        }

        /// <summary>The points from index start up to, not including, index end.</summary>
        public static void GetDataByIndexRange(VarHandle variable, long start, long end, out SpoolableDataArray<long> times, out SpoolableDataArray<double> values)
        {
            long[] t;
            double[] v;
            Read(variable, out t, out v);
            times = new SpoolableDataArray<long>(t.Skip((int)start).Take((int)(end - start)));
            values = new SpoolableDataArray<double>(v.Skip((int)start).Take((int)(end - start)));
        }

        /// <summary>The points whose file time is from startTime to endTime.</summary>
        public static void GetData(VarHandle variable, long startTime, long endTime, out SpoolableDataArray<long> times, out SpoolableDataArray<double> values)
        {
            long[] t;
            double[] v;
            Read(variable, out t, out v);
            IEnumerable<int> inRange = Enumerable.Range(0, t.Length).Where(i => t[i] >= startTime && t[i] <= endTime).ToList();
            times = new SpoolableDataArray<long>(inRange.Select(i => t[i]));
            values = new SpoolableDataArray<double>(inRange.Select(i => v[i]));
        }

        public static void GetDataArraysFromBundle(BVMultidimensionalDataReadOnly data, out SpoolableDataArray<long> times, out SpoolableDataArray<double> values)
        {
            times = new SpoolableDataArray<long>(data.IndependentData.GetData().Items.Cast<long>());
            values = new SpoolableDataArray<double>(data.DependentData.GetData().Items.Cast<double>());
        }
        #endregion

        #region Expressions
        private static readonly Dictionary<string, int> ArgumentCounts = new Dictionary<string, int>
        {
            { "dataInRange", 4 },
            { "reduceDataByFactor", 2 },
            { "reduceDataToNPoints", 2 },
            { "getIndexOfDataNearestTo", 4 }
        };

        /// <summary>
        /// Calculates dataInRange(data, fromTime, toTime, TRUE), reduceDataByFactor(data, factor),
        /// reduceDataToNPoints(data, n) and getIndexOfDataNearestTo(data, time, TRUE, TRUE), where data is
        /// one of these or a variable name, quoted or not, optionally with an index range name[first:last].
        /// </summary>
        public static BVMultidimensionalDataReadOnly CalculateExpression(DatasetHandle dataset, string expression)
        {
            long[] times;
            double[] values;
            long nearest = Calculate(dataset, expression, out times, out values);
            if (nearest != long.MinValue)
            {
                return new BVMultidimensionalDataReadOnly { DependentData = Bundle(nearest < 0 ? new List<long>() : new List<long> { nearest }) };
            }
            return new BVMultidimensionalDataReadOnly { IndependentData = Bundle(times.ToList()), DependentData = Bundle(values.ToList()) };
        }

        private static BVDataBundle Bundle(System.Collections.IList items)
        {
            return new BVDataBundle { Data = new BVDataItem(items) };
        }

        /// <summary>Gives the points of the expression, or for getIndexOfDataNearestTo returns the index (-1: no points).</summary>
        private static long Calculate(DatasetHandle dataset, string expression, out long[] times, out double[] values)
        {
            expression = expression.Trim();
            int open = expression.IndexOf('(');
            string function = open > 0 ? expression.Substring(0, open) : "";
            if (!ArgumentCounts.ContainsKey(function) || !expression.EndsWith(")"))
            {
                Variable(dataset, expression, out times, out values);
                return long.MinValue;
            }

            // The data argument comes first; the others are numbers or TRUE/FALSE, so split from the right.
            string data = expression.Substring(open + 1, expression.Length - open - 2);
            var arguments = new List<string>();
            for (int i = 1; i < ArgumentCounts[function]; i++)
            {
                int comma = data.LastIndexOf(',');
                arguments.Insert(0, data.Substring(comma + 1).Trim());
                data = data.Substring(0, comma);
            }
            Calculate(dataset, data, out times, out values);
            long[] t = times;
            IEnumerable<int> indices = Enumerable.Range(0, t.Length);
            switch (function)
            {
                case "dataInRange":
                    long from = long.Parse(arguments[0]);
                    long to = long.Parse(arguments[1]);
                    indices = indices.Where(i => t[i] >= from && t[i] <= to);
                    break;
                case "reduceDataByFactor":
                    int factor = int.Parse(arguments[0]);
                    indices = indices.Where(i => i % factor == 0);
                    break;
                case "reduceDataToNPoints":
                    int n = int.Parse(arguments[0]);
                    if (t.Length > n)
                    {
                        indices = Enumerable.Range(0, n).Select(i => n == 1 ? 0 : (int)((long)i * (t.Length - 1) / (n - 1)));
                    }
                    break;
                default:
                    long time = long.Parse(arguments[0]);
                    return indices.OrderBy(i => Math.Abs(t[i] - time)).DefaultIfEmpty(-1).First();
            }
            Take(indices, ref times, ref values);
            return long.MinValue;
        }

        private static void Variable(DatasetHandle dataset, string expression, out long[] times, out double[] values)
        {
            string range = null;
            if (expression.EndsWith("]"))
            {
                int bracket = expression.LastIndexOf('[');
                range = expression.Substring(bracket + 1, expression.Length - bracket - 2);
                expression = expression.Substring(0, bracket);
            }
            string name = expression.Trim().Trim('\'');
            VarHandle variable = GetVariableByName(dataset, name);
            if (variable == null)
            {
                throw new ArgumentException("No variable named " + name + " in the dataset " + dataset.Name);
            }
            Read(variable, out times, out values);
            if (range != null)
            {
                int first = int.Parse(range.Split(':')[0]);
                int last = int.Parse(range.Split(':')[1]);
                Take(Enumerable.Range(first, last - first + 1), ref times, ref values);
            }
        }

        private static void Take(IEnumerable<int> indices, ref long[] times, ref double[] values)
        {
            long[] t = times;
            double[] v = values;
            List<int> kept = indices.ToList();
            times = kept.Select(i => t[i]).ToArray();
            values = kept.Select(i => v[i]).ToArray();
        }
        #endregion

        #region Saved datasets
        /// <summary>A saved file may name metadata kinds only, no other type.</summary>
        private class MetadataBinder : DefaultSerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = assemblyName == typeof(BVMetadata).Assembly.GetName().Name ? typeof(BVMetadata).Assembly.GetType(typeName) : null;
                if (type == null || !type.IsSubclassOf(typeof(BVMetadata)))
                {
                    throw new JsonSerializationException("Not a metadata type: " + typeName);
                }
                return type;
            }
        }

        /// <summary>Writes the whole dataset to its file.</summary>
        public static void AppendToSavedDataset(DatasetHandle dataset)
        {
            lock (Sync)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(dataset.FilePath));
                File.WriteAllText(dataset.FilePath, JsonConvert.SerializeObject(dataset, FileSettings));
            }
        }

        /// <summary>Reads the dataset's file into it on a worker; GetDatasetFileOperationPercentComplete tracks it.</summary>
        public static void RestoreDatasetAsync(DatasetHandle dataset)
        {
            dataset.PercentComplete = 0;
            Task.Run(() =>
            {
                try
                {
                    string json = File.ReadAllText(dataset.FilePath);
                    lock (Sync)
                    {
                        if (!dataset.RestoreAborted)
                        {
                            JsonConvert.PopulateObject(json, dataset, FileSettings);
                            dataset.Name = Path.GetFileName(dataset.FilePath);
                        }
                    }
                }
                catch (Exception e)
                {
                    dataset.RestoreError = e;
                }
                dataset.PercentComplete = 100;
            });
        }

        public static int GetDatasetFileOperationPercentComplete(DatasetHandle dataset)
        {
            if (dataset.RestoreError != null)
            {
                throw new IOException("The data log file " + dataset.FilePath + " could not be read: " + dataset.RestoreError.Message, dataset.RestoreError);
            }
            return dataset.PercentComplete;
        }

        public static void AbortDatasetRestore(DatasetHandle dataset)
        {
            dataset.RestoreAborted = true;
            DeleteDataset(dataset);
        }
        #endregion

        #region Export
        /// <summary>Writes a CSV document on a worker; CancelExport stops it and removes the part written.</summary>
        public static void Export(BVDocument document)
        {
            if (document.Type != FileExportTypeEnum.Csv)
            {
                throw new NotSupportedException("Exporting a " + document.Type + " document needs a document renderer that is not here.");
            }
            string file = document.FileName.EndsWith(".csv", StringComparison.OrdinalIgnoreCase) ? document.FileName : document.FileName + ".csv";
            if (!document.Overwrite && File.Exists(file))
            {
                throw new IOException("The file already exists: " + file);
            }

            var cancel = new CancellationTokenSource();
            lock (Sync)
            {
                exports[document] = cancel;
            }
            Task.Run(() =>
            {
                try
                {
                    using (var writer = new StreamWriter(file, false, Encoding.UTF8))
                    {
                        document.WriteCsv(writer, document, cancel.Token);
                    }
                }
                catch (OperationCanceledException)
                {
                    File.Delete(file);
                }
                catch (Exception e)
                {
                    BenchVueLogger.Instance.LogError("Export of " + file + " failed", e);
                }
                finally
                {
                    lock (Sync)
                    {
                        exports.Remove(document);
                    }
                }
            });
        }

        public static void CancelExport(BVDocument document)
        {
            lock (Sync)
            {
                CancellationTokenSource cancel;
                if (exports.TryGetValue(document, out cancel))
                {
                    cancel.Cancel();
                }
            }
        }
        #endregion
    }
}
