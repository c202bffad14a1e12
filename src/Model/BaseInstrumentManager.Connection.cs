using System;
using Keysight.BenchVue.Common.TypeSystem;

namespace Keysight.BenchVue.Common.ApplicationBase.Model
{
    /// <summary>
    /// Connection steps and bench requests of the instrument manager.  Applications override these
    /// to talk to their instrument driver.
    /// </summary>
    public partial class BaseInstrumentManager
    {
        /// <summary>
        /// Opens the connection to the instrument.  The base connects when it knows the instrument resource.
        /// </summary>
        /// <returns>True when the connection is established.</returns>
        protected virtual bool EstablishConnection()
        {
            return InstrumentResource != null;
        }

        /// <summary>
        /// Initializes the instrument once the connection is established.
        /// </summary>
        /// <returns>True when the instrument is ready.</returns>
        protected virtual bool InitializeAfterConnection()
        {
            return true;
        }

        /// <summary>
        /// Called from the bench when a global device refresh is requested.
        /// </summary>
        public virtual void RefreshRequestFromBench()
        {
            if (IsRefreshInProgress)
            {
                return;
            }

            IsRefreshInProgress = true;
            try
            {
                RequestBehindBlackout(BaseBlackoutType.InstrumentRefresh, RefreshUsingInstrumentService);
            }
            finally
            {
                IsRefreshInProgress = false;
            }
        }

        /// <summary>
        /// Called from the bench when a global device clear is requested.
        /// </summary>
        public virtual void DeviceClearRequestFromBench()
        {
            if (IsDeviceClearInProgress)
            {
                return;
            }

            IsDeviceClearInProgress = true;
            try
            {
                RequestBehindBlackout(BaseBlackoutType.DeviceClear, DeviceClearUsingInstrumentService);
            }
            finally
            {
                IsDeviceClearInProgress = false;
            }
        }

        private void RequestBehindBlackout(string blackoutType, Action<InstrumentResource> request)
        {
            BaseBlackoutManager.ShowBlackout(blackoutType, new BaseBlackout(blackoutType));
            try
            {
                lock (InstrumentLock)
                {
                    request(InstrumentResource);
                }
            }
            finally
            {
                BaseBlackoutManager.HideBlackout(blackoutType);
            }
        }

        /// <summary>
        /// The instrument setup as text for reports.  Applications that keep setup information
        /// (see BaseInstrumentSetupInfo) override this.
        /// </summary>
        public virtual string GetFormattedSetupDataString()
        {
            return string.Empty;
        }
    }
}
