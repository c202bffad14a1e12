/*
 * Defines a base state manager whose virtual methods save and load application state to and from
 * files, byte arrays, the connected instrument and automation; each base body does nothing and
 * returns null, zero or true, so derived managers supply the real work. Exception types for failed
 * loads and saves sit alongside and keep their details in properties. SaveScreenImageMessage is a
 * TMessage describing a screen image to save.
 */
using System;

using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.BenchVue.Common.TypeSystem.Interop.BenchInterop2;
using Keysight.CommunicationsFabric.Protocol;

namespace Keysight.BenchVue.Common.ApplicationBase.Model
{
    public class BaseStateManager : BaseModel
    {
        protected static volatile BaseStateManager _BaseInstance;

        protected BaseStateManager()
        {
        }

        #region Fields
        /// <summary>
        /// Computed once per instance from the documents directory when the object is built; the
        /// setter replaces it without any check.
        /// </summary>
        string _StateDirectory = Constant.StateFileDirectoryForApp(BaseConstants.DocumentsDirectory);

        public string StateDirectory
        {
            get { return _StateDirectory; }
            set { _StateDirectory = value; }
        }

        private BaseAppManager _BaseAppManager;
        /// <summary>
        /// Resolved from the service locator on first read; assigning a value skips the lookup, and
        /// assigning null makes the next read look it up again.
        /// </summary>
        public BaseAppManager BaseAppManager
        {
            get
            {
                if (_BaseAppManager == null)
                    _BaseAppManager = BaseServiceLocator.BaseAppManager;
                return _BaseAppManager;
            }
            set { _BaseAppManager = value; }
        }
        #endregion

        #region IStateManager methods
        #region from local hard drive
        public virtual void LoadStateFromFile(string filename)
        {
        }

        public virtual void SaveStateToFile(string filename)
        {
        }
        #endregion // from local hard drive

        #region from memory
        public virtual void LoadStateFromBinary(byte[] state)
        {
        }

        /// <summary>
        /// Base default: no state, returned as null.
        /// </summary>
        public virtual byte[] SaveStateToBinary()
        {
            return null;
        }
        #endregion // from memory

        #region from connected instrument
        public virtual ArgMap SaveStateToBench()
        {
            return null;
        }
        /// <summary>
        /// Loads UI state from the connected instrument, supporting mult-faceted instruments if applicable.
        /// </summary>
        /// <param name="stateFileData">State file data to load.</param>
        /// <returns>
        ///     Zero  = Success.  
        ///     <para>Non-zero values = Instrument Error Code</para>
        /// </returns>
        public virtual int LoadStateFromBench(byte[] stateFileData)
        {
            // Base default reports success as zero without loading anything.
            return 0;
        }
        #endregion // from connected instrument

        public virtual bool LoadStateFromAutomation(byte[] state)
        { 
            // Base default reports a successful load without reading the state.
            return true;
        }

        public virtual byte[] SaveStateForAutomation()
        {
            return null;
        }
        #endregion // IStateManager methods

        protected static object syncRoot = new object();
    }
    #region BaseStateManager exceptions

    public class StateLoadFailedException : Exception
    {
        #region public members
        /// <summary>
        /// The message is copied from innerException, so a null argument throws
        /// NullReferenceException before this exception exists.
        /// </summary>
        public StateLoadFailedException(Exception innerException)
            : base(innerException.Message, innerException)
        {
        }
        #endregion // public members
    }

    public class StateLoadFailedWrongInstrumentException : Exception
    {
        #region public members
        /// <summary>
        /// Uses the parameterless base, so Message is the framework's default text; the
        /// manufacturer and model are kept only in the properties.
        /// </summary>
        public StateLoadFailedWrongInstrumentException(string manufacturer, string model)
            : base()
        {
            Manufacturer = manufacturer;
            Model = model;
        }
        public string Manufacturer
        {
            get;
            set;
        }
        public string Model
        {
            get;
            set;
        }
        #endregion // public members
    }

    public class StateLoadFailedWrongVersionException : Exception
    {
        #region public members
        /// <summary>
        /// As with the other load exceptions here, the version is kept only in StateVersion and not
        /// in Message.
        /// </summary>
        public StateLoadFailedWrongVersionException(string stateVersion)
            : base()
        {
            StateVersion = stateVersion;
        }
        public string StateVersion
        {
            get;
            set;
        }
        #endregion // public members
    }
    public class StateLoadFailedInstrumentErrors : Exception
    {
        #region public properties
        public string[] Errors
        {
            get;
            set;
        }
        #endregion

        #region public methods

        /// <summary>
        /// The array is stored as given, including null or empty.
        /// </summary>
        public StateLoadFailedInstrumentErrors(string[] errors)
            : base()
        {
            Errors = errors;
        }
        #endregion
    }



    public class StateSaveFailedException : Exception
    {
        #region public members
        /// <summary>
        /// Same rule as StateLoadFailedException: innerException must be non-null.
        /// </summary>
        public StateSaveFailedException(Exception innerException)
            : base(innerException.Message, innerException)
        {
        }
        #endregion // public members
    }
    #endregion //BaseStateManager exceptions

    #region BaseStateManager messages
    /// <summary>
    /// Save screen image message.
    /// </summary>
    public class SaveScreenImageMessage : TMessage
    {
        public string FullPathMinusExtension;
        public BenchInteropExportTargets eTarget;
        public System.Drawing.Imaging.ImageFormat ImageType;
        public bool ShowInExplorer;

        /// <summary>
        /// Construct an instance of the SaveScreenImageMessage class.
        /// </summary>
        public SaveScreenImageMessage(BenchInteropExportTargets target,
                                      string fullPathMinusExtension, 
                                      System.Drawing.Imaging.ImageFormat imageType,
                                      bool showInExplorer = true)
        {
            // showInExplorer is true when a caller omits it.
            FullPathMinusExtension = fullPathMinusExtension;
            eTarget = target;
            ImageType = imageType;
            ShowInExplorer = showInExplorer;
        }
    }

    #endregion // BaseStateManager messages
}
