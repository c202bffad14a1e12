// Stand-in for the suite's string resources (Keysight.BenchVue.Common.Resources): the languages, the
// app's string provider with its language change, and the error-message lookup.
using System;
using System.Globalization;
using System.Threading;

namespace Keysight.BenchVue.Common.Resources
{
    public enum enumLanguages
    {
        English_US,
        French,
        German,
        Japanese,
        Korean,
        SimplifiedChinese,
        Russian
    }

    public delegate void LanguageChangeEventHandler(enumLanguages newLanguage);

    public interface IStringProvider
    {
        event LanguageChangeEventHandler LanguageChangeEvent;
        void ChangeLanguage(enumLanguages language);
    }

    public class StringProvider : IStringProvider
    {
        public event LanguageChangeEventHandler LanguageChangeEvent;

        /// <summary>Switches the thread's UI culture to the language and tells the listeners.</summary>
        public void ChangeLanguage(enumLanguages language)
        {
            Thread.CurrentThread.CurrentUICulture = CultureOf(language);
            LanguageChangeEvent?.Invoke(language);
        }

        private static CultureInfo CultureOf(enumLanguages language)
        {
            switch (language)
            {
                case enumLanguages.French: return new CultureInfo("fr-FR");
                case enumLanguages.German: return new CultureInfo("de-DE");
                case enumLanguages.Japanese: return new CultureInfo("ja-JP");
                case enumLanguages.Korean: return new CultureInfo("ko-KR");
                case enumLanguages.SimplifiedChinese: return new CultureInfo("zh-CN");
                case enumLanguages.Russian: return new CultureInfo("ru-RU");
                default: return new CultureInfo("en-US");
            }
        }
    }

    /// <summary>Looks up the user message of a suite error code.</summary>
    public class ErrorMessageProvider
    {
        public string GetString(string errorCode)
        {
            switch (errorCode)
            {
                case "-7001": return "The export folder is not valid. Choose an existing folder.";
                case "-7007": return "The disk is almost full. Data logging has stopped.";
                case "-7008": return "The file is already open in another application.";
                case "-8005": return "The file is not a data log of this application or it is damaged.";
                case "-8006": return "The data log is already open.";
                default: return null;
            }
        }
    }

    public class CommonStringProvider
    {
        private static readonly CommonStringProvider _instance = new CommonStringProvider();

        public static CommonStringProvider Instance
        {
            get { return _instance; }
        }

        public ErrorMessageProvider AppErrorMsgProvider { get; } = new ErrorMessageProvider();
    }
}
