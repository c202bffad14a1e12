/*
 * Gives one shared instance that hooks a BindingErrorTraceListener into WPF's data-binding trace
 * source. The instance is created lazily with double-checked locking on syncRoot, and the volatile
 * field keeps the unlocked read from seeing a half-built object.
 */
using System.Diagnostics;

namespace Keysight.BenchVue.Common.ApplicationBase.Utilities.BindingErrors
{
    public class BindingErrorsManager
    {
        protected static object syncRoot = new object();

        protected static volatile BindingErrorsManager instance;

        public static BindingErrorsManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new BindingErrorsManager();
                        }
                    }
                }

                return instance;
            }
        }

        protected BindingErrorsManager()
        {
        }

        /// <summary>
        /// Each call adds one more listener, each with its own view model and its own window.
        /// </summary>
        public void Attach()
        {
            PresentationTraceSources.DataBindingSource.Listeners.Add(new BindingErrorTraceListener());
        }

        public void ClearTraceListenersAndAttach()
        {
            // Refreshes the trace sources, then adds a console listener and the error-window
            // listener.
            PresentationTraceSources.Refresh();
            PresentationTraceSources.DataBindingSource.Listeners.Add(new ConsoleTraceListener());
            Attach();
            // At Warning level the binding source passes on warning, error and critical events to
            // its listeners.
            PresentationTraceSources.DataBindingSource.Switch.Level = SourceLevels.Warning;
        }
    }
}
