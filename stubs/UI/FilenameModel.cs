// Stand-in for the suite's file name control (Keysight.BenchVue.Common.UI.Controls): the model that
// compiles a file name from a test name and, when included, the date, the time and a test number, and
// keeps that state in JSON and XML; and its view model.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.CommunicationsFabric.Protocol;

namespace Keysight.BenchVue.Common.UI.Controls
{
    public class FilenameModel
    {
        private int testNumber = 1;
        private DateTime timeStamp = DateTime.Now;

        public FilenameModel()
        {
        }

        public FilenameModel(FilenameModel other)
        {
            TestName = other.TestName;
            IncludeDate = other.IncludeDate;
            IncludeTime = other.IncludeTime;
            IncludeTestNumber = other.IncludeTestNumber;
            testNumber = other.testNumber;
            timeStamp = other.timeStamp;
            Filename = other.Filename;
        }

        public string TestName { get; set; }
        public bool IncludeDate { get; set; }
        public bool IncludeTime { get; set; }
        public bool IncludeTestNumber { get; set; }
        public string Filename { get; set; }

        /// <summary>Only a test number makes a new name when the name is taken.</summary>
        public bool HasAutoIncrementProperties
        {
            get { return IncludeTestNumber; }
        }

        public void IncrementTestNumber()
        {
            testNumber++;
        }

        /// <summary>Filename = TestName[_yyyyMMdd][_HHmmss][_number]; the date and time are now's when updateTimeStamp.</summary>
        public void CompileFilename(bool updateTimeStamp)
        {
            if (updateTimeStamp)
            {
                timeStamp = DateTime.Now;
            }
            var parts = new List<string> { TestName };
            if (IncludeDate)
            {
                parts.Add(timeStamp.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
            }
            if (IncludeTime)
            {
                parts.Add(timeStamp.ToString("HHmmss", CultureInfo.InvariantCulture));
            }
            if (IncludeTestNumber)
            {
                parts.Add(testNumber.ToString(CultureInfo.InvariantCulture));
            }
            Filename = string.Join("_", parts);
        }

        public ArgMap SaveStateToJSON()
        {
            return new ArgMap
            {
                { "TestName", TestName },
                { "IncludeDate", IncludeDate },
                { "IncludeTime", IncludeTime },
                { "IncludeTestNumber", IncludeTestNumber },
                { "TestNumber", testNumber },
                { "Filename", Filename }
            };
        }

        public static FilenameModel LoadStateFromJSON(IDictionary state)
        {
            return new FilenameModel
            {
                TestName = (string)state["TestName"],
                IncludeDate = Convert.ToBoolean(state["IncludeDate"], CultureInfo.InvariantCulture),
                IncludeTime = Convert.ToBoolean(state["IncludeTime"], CultureInfo.InvariantCulture),
                IncludeTestNumber = Convert.ToBoolean(state["IncludeTestNumber"], CultureInfo.InvariantCulture),
                testNumber = Convert.ToInt32(state["TestNumber"], CultureInfo.InvariantCulture),
                Filename = (string)state["Filename"]
            };
        }

        /// <summary>Writes one empty FilenameModel element carrying the state as attributes (none for a null).</summary>
        public void SaveStateToXML(XmlWriter writer)
        {
            writer.WriteStartElement("FilenameModel");
            foreach (KeyValuePair<string, object> entry in SaveStateToJSON())
            {
                if (entry.Value != null)
                {
                    writer.WriteAttributeString(entry.Key, Convert.ToString(entry.Value, CultureInfo.InvariantCulture));
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>Reads the attributes of the FilenameModel element the reader is on, and stays on it.</summary>
        public static FilenameModel LoadStateFromXML(XmlReader reader)
        {
            var state = new ArgMap();
            while (reader.MoveToNextAttribute())
            {
                state[reader.Name] = reader.Value;
            }
            reader.MoveToElement();
            return LoadStateFromJSON(state);
        }
    }

    public class FilenameViewModel : ViewModelBase
    {
        private readonly FilenameModel model;
        private bool isEditable = true;

        public FilenameViewModel(FilenameModel model)
        {
            this.model = model;
        }

        public bool IsEditable
        {
            get { return isEditable; }
            set
            {
                isEditable = value;
                RaiseChanged(() => IsEditable);
            }
        }

        /// <summary>Shows the texts again in the current language.</summary>
        public void UpdateStrings()
        {
            OnPropertyChanged(string.Empty);
        }
    }
}
