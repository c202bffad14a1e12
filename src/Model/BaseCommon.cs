namespace Keysight.BenchVue.Common.ApplicationBase.Model
{
    /// <summary>
    /// Application size enum .. large/small
    /// </summary>
    public enum ApplicationSize
    {
        Large,
        Small,
    }

    /// <summary>
    /// Used to display the connection state of an instrument
    /// </summary>
    public enum InstrumentConnectionState
    {
        /// <summary>
        /// The instrument is disconnected
        /// </summary>
        Disconnected,

        /// <summary>
        /// The application is in the process of connecting to the instrument
        /// </summary>
        Connecting,

        /// <summary>
        /// The instrument is connected
        /// </summary>
        Connected,
        
        /// <summary>
        /// The connection to the instrument has been lost
        /// </summary>
        ConnectionLost
    }
}
