/*
 * Collects WPF data-binding trace output into a numbered list of messages and shows it in a
 * separate window. Write appends text to the newest entry, and WriteLine appends and then opens a
 * new numbered entry, so one entry gathers the text of one line. The first message starts a
 * background worker that keeps trying to open the errors window, bound to the shared view model,
 * until the application's main window exists.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using Keysight.BenchVue.Common.TypeSystem;

namespace Keysight.BenchVue.Common.ApplicationBase.Utilities.BindingErrors
{
    public class BindingErrorTraceListener : TraceListener
    {
        protected Window OutputWindow;

        /// <summary>
        /// Set before the window actually exists and never cleared here, so later messages do not
        /// start another worker.
        /// </summary>
        protected volatile bool IsWindowVisible = false;

        protected BindingErrorsViewModel ViewModel;

        /// <summary>
        /// Next number to prefix onto a new entry; it starts at 1.
        /// </summary>
        protected int MessageNumber;

        public BindingErrorTraceListener()
            : base()
        {
            ViewModel = new BindingErrorsViewModel();
            MessageNumber = 1;
        }

        public override void Write(string message)
        {
            string lastCombinedMessage = null;

            // With an empty list the text starts entry "1) "; after that, text is joined onto the
            // last entry.
            if (ViewModel.Errors.Count > 0)
            {
                lastCombinedMessage = ViewModel.Errors.Last();
            }

            lastCombinedMessage += message;

            if (ViewModel.Errors.Count > 0)
            {
                ViewModel.Errors[ViewModel.Errors.Count - 1] = lastCombinedMessage;
            }
            else
            {
                ViewModel.Errors.Add(MessageNumber++ + ") " + lastCombinedMessage);
            }

            OpenWindowIfNeeded();
        }

        /// <summary>
        /// Example: on an empty list, WriteLine("A") gives ["1) A", "2) "], and a following
        /// Write("B") turns it into ["1) A", "2) B"].
        /// </summary>
        public override void WriteLine(string message)
        {
            string lastCombinedErrorMessage = null;

            if (ViewModel.Errors.Count > 0)
            {
                lastCombinedErrorMessage = ViewModel.Errors.Last();
            }

            lastCombinedErrorMessage += message;

            if (ViewModel.Errors.Count > 0)
            {
                ViewModel.Errors[ViewModel.Errors.Count - 1] = lastCombinedErrorMessage;
            }
            else
            {
                ViewModel.Errors.Add(MessageNumber++ + ") " + lastCombinedErrorMessage);
            }

            // Opens the next numbered entry, which the next Write or WriteLine fills.
            ViewModel.Errors.Add(MessageNumber++ + ") ");

            OpenWindowIfNeeded();
        }

        protected void OpenWindowIfNeeded()
        {
            if (!IsWindowVisible)
            {
                IsWindowVisible = true;

                // To avoid a deadlock within the UI move this to a separate thread
                BackgroundWorker backWorker = new BackgroundWorker();

                backWorker.DoWork += (object s, DoWorkEventArgs e) =>
                {
                    // The loop runs while retryMax is at least 0, so up to 21 attempts are made,
                    // with a 500 ms pause after each failure, about 10.5 seconds in all.
                    int retryMax = 20;

                    do
                    {
                        // It takes a couple of seconds for the main window to start so
                        // the Application.Current.MainWindow is null until
                        // the Window is fully setup.
                        try
                        {
                            // The window is created inside the delegate given to
                            // Utility.InvokeSafe, and this flag is read after that call returns to
                            // decide whether to stop retrying.
                            bool foundWindow = false;

                            Utility.InvokeSafe(() =>
                            {
                                if (Application.Current.MainWindow != null)
                                {
                                    OutputWindow = new BindingErrorsView();
                                    OutputWindow.DataContext = ViewModel;
                                    OutputWindow.Show();
                                    foundWindow = true;
                                }
                            });

                            if (foundWindow)
                            {
                                break;
                            }
                        }
                        catch
                        {
                        }

                        Thread.Sleep(500);

                        retryMax--;

                    } while (retryMax >= 0);
                };

                backWorker.RunWorkerAsync();
            }
        }
    }
}
