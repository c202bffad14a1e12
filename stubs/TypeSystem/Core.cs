// Stand-in for the suite's TypeSystem base types (Keysight.BenchVue.Common.TypeSystem):
// property-change bases, commands, trace points, command-line flags and the suite's exception.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Input;

namespace Keysight.BenchVue.Common.TypeSystem
{
    public abstract class ModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaiseChanged<T>(Expression<Func<T>> propertyExpression)
        {
            OnPropertyChanged(((MemberExpression)propertyExpression.Body).Member.Name);
        }
    }

    public abstract class ViewModelBase : ModelBase
    {
    }

    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }

    public class TracePoint<TX, TY>
    {
        public TracePoint(TX xData, TY yData)
        {
            XData = xData;
            YData = yData;
        }

        public TX XData { get; set; }
        public TY YData { get; set; }
    }

    public class BenchVueException : Exception
    {
        public BenchVueException(int errorCode)
            : base("Error " + errorCode)
        {
            ErrorCode = errorCode;
        }

        public BenchVueException(string message, string remoteStackTrace)
            : base(message)
        {
            ErrorCode = -1;
            RemoteStackTrace = remoteStackTrace;
        }

        public int ErrorCode { get; private set; }
        public string RemoteStackTrace { get; private set; }
    }

    /// <summary>
    /// Flags the host passes on an app's command line: "-address VALUE", "-datafile PATH",
    /// "-language N", "-demo", "-register", "-benchpop" (pops the app into the bench and skips the
    /// instrument connection view).
    /// </summary>
    public class CommandLineArgumentsHelper
    {
        public CommandLineArgumentsHelper()
        {
            AppConnectMode = true;
        }

        public CommandLineArgumentsHelper(string[] args)
            : this()
        {
            for (int i = 0; i < args.Length; i++)
            {
                string flag = args[i].TrimStart('-', '/').ToLowerInvariant();
                switch (flag)
                {
                    case "address": InstrumentAddress = Value(args, ++i, flag); break;
                    case "datafile": DataFile = Value(args, ++i, flag); break;
                    case "language": Language = int.Parse(Value(args, ++i, flag)); break;
                    case "demo": DemoMode = true; break;
                    case "register": RegisterMode = true; break;
                    case "benchpop": BenchPopIn = true; AppConnectMode = false; break;
                    default: throw new ArgumentException("Unknown command line argument: " + args[i]);
                }
            }
        }

        private static string Value(string[] args, int index, string flag)
        {
            if (index >= args.Length)
            {
                throw new ArgumentException("Missing value for command line argument: " + flag);
            }
            return args[index];
        }

        public string InstrumentAddress { get; set; }
        public string DataFile { get; private set; }
        public int Language { get; private set; }
        public bool DemoMode { get; private set; }
        public bool RegisterMode { get; private set; }
        public bool BenchPopIn { get; private set; }
        public bool AppConnectMode { get; private set; }
    }
}
