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
            BaseBlackoutManager.ShowBlackout(BaseBlackoutType.InstrumentRefresh, new BaseBlackout(BaseBlackoutType.InstrumentRefresh));
            try
            {
                lock (InstrumentLock)
                {
                    RefreshUsingInstrumentService(InstrumentResource);
                }
            }
            finally
            {
                BaseBlackoutManager.HideBlackout(BaseBlackoutType.InstrumentRefresh);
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
            BaseBlackoutManager.ShowBlackout(BaseBlackoutType.DeviceClear, new BaseBlackout(BaseBlackoutType.DeviceClear));
            try
            {
                lock (InstrumentLock)
                {
                    DeviceClearUsingInstrumentService(InstrumentResource);
                }
            }
            finally
            {
                BaseBlackoutManager.HideBlackout(BaseBlackoutType.DeviceClear);
                IsDeviceClearInProgress = false;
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
