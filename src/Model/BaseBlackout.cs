using System;
using System.Collections.Generic;
using System.Linq;


namespace Keysight.BenchVue.Common.ApplicationBase.Model
{
    /// <summary>
    /// This class is used to manage one or more blackhout views.  A blackhout
    /// is a display item that occupies a portion or all of the available screen
    /// real estate.  Blackouts should be used to navigate users around an application,
    /// display notifications and handle other such tasks.  Every blackout managed by
    /// this class needs a unique key specified when they are shown to ensure that a unique
    /// blackout can also be hidden.
    /// </summary>
    public class BaseBlackoutManager : BaseModel
    {
        public BaseBlackoutManager()
        {
            ActiveBlackouts = new List<BaseBlackout>();
        }

        /// <summary>
        /// Gets the ActiveBlackouts property.
        /// </summary>
        public List<BaseBlackout> ActiveBlackouts
        {
            get;
            set;
        }

        /// <summary>
        /// Occurs when Show Blackout event is fired
        /// </summary>
        public event EventHandler<ShowBlackoutEventArgs> ShowBlackoutEvent;

        /// <summary>
        /// Occurs when Hide Blackout event is fired
        /// </summary>
        public event EventHandler<HideBlackoutEventArgs> HideBlackoutEvent;

        /// <summary>
        /// Occurs when Update Blackout event is fired
        /// </summary>
        public event EventHandler<UpdateBlackoutEventArgs> UpdateBlackoutEvent;

        /// <summary>
        /// Gets the blackout that matches the key.
        /// </summary>
        /// <param name="key">Key assigned to requested blackout.</param>
        /// <returns>Requested blackout.</returns>
        public BaseBlackout GetBlackout(string key)
        {
            foreach (BaseBlackout blackoutInfo in ActiveBlackouts)
            {
                if (blackoutInfo.Key == key)
                {
                    return blackoutInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the blackout that matches the targetView and type strings.
        /// </summary>
        /// <param name="blackoutTargetView">The mode that the blackout appears in, or "AllModes" for all modes.</param>
        /// <param name="blackoutType">The type assigned to the requested blackout.</param>
        /// <returns>Requested blackout.</returns>
        public BaseBlackout GetBlackout(string blackoutTargetView, string blackoutType)
        {
            foreach (BaseBlackout blackoutInfo in ActiveBlackouts)
            {
                if (blackoutInfo.TargetView == blackoutTargetView && blackoutInfo.Type == blackoutType)
                {
                    return blackoutInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the active blackouts that match the type strings.
        /// </summary>
        /// <param name="blackoutType">The type assigned to the requested blackout.</param>
        /// <returns>Requested blackout.</returns>
        public List<BaseBlackout> GetBlackouts(string blackoutType)
        {
            List<BaseBlackout> listblackoutInfo = new List<BaseBlackout>();
            foreach (BaseBlackout blackoutInfo in ActiveBlackouts)
            {
                if (blackoutInfo.Type == blackoutType)
                {
                    listblackoutInfo.Add(blackoutInfo);
                }
            }
            return listblackoutInfo;
        }

        /// <summary>
        /// Show the blackout given the blackout key.
        /// </summary>
        /// <param name="key">Key assigned to blackout.</param>
        /// <param name="blackoutInfo">The blackout control to show.</param>
        public virtual void ShowBlackout(string key, BaseBlackout blackoutInfo)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new Exception("Blackout key can't be null");
            }

            BaseBlackout existingBlackout = GetBlackout(key);
            if (existingBlackout != null)
            {
                throw new Exception("Blackout is already active.  Key = " + existingBlackout.Key);
            }

            blackoutInfo.Key = key;
            blackoutInfo.IsVisible = true;
            
            if (blackoutInfo.Type == null)
                throw new Exception("Blackout type can't be null.");
            if (blackoutInfo.TargetView == null)
                throw new Exception("Blackout target can't be null.");
            ActiveBlackouts.Add(blackoutInfo);  // Add this blackout to list of active blackouts in case it is not shown. We'll show it when all other close.
            if (ShowBlackoutEvent != null)
            {
                ShowBlackoutEvent(this, new ShowBlackoutEventArgs(blackoutInfo));
            }
        }

        /// <summary>
        /// Hide the blackout given the blackout key.
        /// </summary>
        /// <param name="key">Key assigned to blackout.</param>
        public virtual void HideBlackout(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new Exception("Blackout key can't be null");
            }

            BaseBlackout blackoutInfo = GetBlackout(key);
            if (blackoutInfo == null)
            {
                throw new Exception("Hide Blackout key not found.  Key = " + key);
            }

            blackoutInfo.IsVisible = false;
            if (HideBlackoutEvent != null)
            {
                HideBlackoutEvent(this, new HideBlackoutEventArgs(blackoutInfo));
            }
            ActiveBlackouts.Remove(blackoutInfo);
            // If there are active blackouts, they need to reopen.
            if (ActiveBlackouts.Count > 0)
            {
                if (ShowBlackoutEvent != null)
                {
                    ShowBlackoutEvent(this, new ShowBlackoutEventArgs(ActiveBlackouts.Last())); // reopen the last blackout.
                }
            }
        }

        /// <summary>
        /// Update the blackout
        /// </summary>
        /// <param name="key">Key assigned to blackout.</param>
        public virtual void UpdateBlackout(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new Exception("Blackout key can't be null");
            }

            BaseBlackout blackoutInfo = GetBlackout(key);
            if (blackoutInfo == null)
            {
                throw new Exception("Update Blackout key not found.  Key = " + key);
            }

            UpdateBlackoutEvent?.Invoke(this, new UpdateBlackoutEventArgs(blackoutInfo));
        }

        /// <summary>
        /// Returns whether a blackout is active for the given type.
        /// </summary>
        public bool IsBlackoutActive(string blackOutType)
        {
            return GetBlackouts(blackOutType).Count > 0;
        }

        public bool IsAnyBlackoutActive()
        {
            return ActiveBlackouts.Count > 0;
        }

        protected static object syncRoot = new object();
    }

    /// <summary>
    /// Event arguments for Show Blackout events
    /// </summary>
    public class ShowBlackoutEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the Blackout Control argument.
        /// </summary>
        public BaseBlackout BlackoutInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Constructor for Show Blackout Event Arguments.
        /// </summary>
        public ShowBlackoutEventArgs(BaseBlackout info)
        {
            BlackoutInfo = info;
        }
    }

    /// <summary>
    /// Event arguments for Hide Blackout events
    /// </summary>
    public class HideBlackoutEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the Blackout Control argument.
        /// </summary>
        public BaseBlackout BlackoutInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Constructor for Hide Blackout Event Arguments.
        /// </summary>
        public HideBlackoutEventArgs(BaseBlackout info)
        {
            BlackoutInfo = info;
        }
    }

    /// <summary>
    /// Event arguments for Update Blackout events
    /// </summary>
    public class UpdateBlackoutEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the Blackout Control argument.
        /// </summary>
        public BaseBlackout BlackoutInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Constructor for Update Blackout Event Arguments.
        /// </summary>
        public UpdateBlackoutEventArgs(BaseBlackout info)
        {
            BlackoutInfo = info;
        }
    }

    public class BaseBlackout
    {
        /// <summary>
        /// Gets or sets the Key property.
        /// </summary>
        public string Key
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the TargetView property.
        /// </summary>
        public string TargetView
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Type property.
        /// </summary>
        public string Type
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the IsVisible property.
        /// </summary>
        public bool IsVisible
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Progress property.
        /// </summary>
        public int Progress
        {
            get;
            set;
        }

        /// <summary>
        /// Constructor to set blackout type.
        /// </summary>
        public BaseBlackout(string type)
        {
            Type = type;
            Construct();
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        public BaseBlackout()
        {
            Construct();
        }

        protected void Construct()
        {
            TargetView = "AllModes";
            IsVisible = true;
            Progress = 0;
        }
    }

    public class InstrumentConnectionLostBlackout : BaseBlackout
    {
        public string ErrorMessage
        {
            get;
            set;
        }

        public InstrumentConnectionLostBlackout(string errorMessage)
        {
            Type = "InstrumentConnectionLost";
            ErrorMessage = errorMessage;
        }
    }

    public class InstrumentUnableToConnectBlackout : BaseBlackout
    {
        public string ErrorMessage
        {
            get;
            set;
        }

        public InstrumentUnableToConnectBlackout(string errorMessage)
        {
            Type = "InstrumentUnableToConnect";
            ErrorMessage = errorMessage;
        }
    }

    public class InstrumentUnableToInitializeBlackout : BaseBlackout
    {
        public string ErrorMessage
        {
            get;
            set;
        }

        public InstrumentUnableToInitializeBlackout(string errorMessage)
        {
            Type = "InstrumentUnableToInitialize";
            ErrorMessage = errorMessage;
        }
    }
    public class InstrumentFirmwareUnsupportedBlackout : BaseBlackout
    {
        public string InstrumentFirmwareRevision
        {
            get;
            set;
        }

        public string MinimumFirmwareRevision
        {
            get;
            set;
        }

        public InstrumentFirmwareUnsupportedBlackout(string instrumentFirmwareRevision, string minimumFirmwareRevision)
        {
            Type = "InstrumentFirmwareUnsupported";
            InstrumentFirmwareRevision = instrumentFirmwareRevision;
            MinimumFirmwareRevision = minimumFirmwareRevision;
        }
    }
    public class ExportInProgressBlackout : BaseBlackout
    {
        public bool IsCancelVisible
        {
            get;
            set;
        }
        public string MessageFromBenchExport
        {
            get;
            set;
        }

        public ExportInProgressBlackout(bool isCancelVisible)
        {
            Type = "ExportInProgress";
            IsCancelVisible = isCancelVisible;
        }
    }
    public class LoadingDataLogFileBlackout : BaseBlackout
    {
        public bool IsCancelVisible
        {
            get;
            set;
        }

        public LoadingDataLogFileBlackout(bool isCancelVisible)
        {
            Type = "LoadingDataLogFile";
            IsCancelVisible = isCancelVisible;
        }
    }

    public class ExceptionBlackout : BaseBlackout
    {
        public Exception Exception
        {
            get;
            set;
        }

        public ExceptionBlackout(string type, Exception ex)
        {
            Type = type;
            Exception = ex;
        }
    }
}
