/*
 * Base automation server for an app. It answers SCPI requests by passing them to the instrument
 * manager and packing the reply and any instrument errors into an ArgMap. It also covers the UI
 * with a blackout while an automation sequence runs: the constructor subscribes to the base
 * class's sequence start and stop events, and their handlers show or hide the blackout under a
 * lock and track the state in AutomationInProgress. GetAllLanguageString and GetCultureInfo build
 * per-language text from a resource property. _Properties is protected and
 * PopulateAutomationProperties is an empty virtual hook, so any property entries come from derived
 * code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Resources;
using Keysight.BenchVue.Common.ApplicationBase.IoC;
using Keysight.BenchVue.Common.Automation;
using Keysight.BenchVue.Common.Resources;
using Keysight.BenchVue.Common.TypeSystem;
using Keysight.CommunicationsFabric;
using Keysight.CommunicationsFabric.Protocol;

namespace Keysight.BenchVue.Common.ApplicationBase.Model.Automation
{
    /// <summary>
    /// Object to allow automation of the app.  Receives TCP messages from the automation class in Web Services Library
    /// </summary>
    public class BaseAutomationAppService : AppAutomationServer
    {
        /// <summary>
        /// Starts empty; GetAutomationProperty looks entries up by exact string key.
        /// </summary>
        protected Dictionary<string, BenchVueAutomationProperty> _Properties;
        protected IBenchVueAutomationApplication _appMetaData = new BenchVueAutomationApplication();
        /// <summary>
        /// Serializes the start and stop handlers so the blackout and the AutomationInProgress flag
        /// always change together.
        /// </summary>
        protected object _BlackoutLock = new object();

        /// <summary>
        /// Set true when a sequence starts and false when one stops; the stop handler reads it to
        /// hide the blackout only if one was shown.
        /// </summary>
        public bool AutomationInProgress;

        public BaseAutomationAppService(string displayName)
            : base(displayName)
        {
            _Properties = new Dictionary<string, BenchVueAutomationProperty>();

            // Subscribing here ties the blackout to every sequence this instance reports, from the
            // first one on.
            AutomationSequenceStarted += OnAutomationSequenceStarted;
            AutomationSequenceStopped += OnAutomationSequenceStopped;
        }

        #region automation events
        public override void Dispose()
        {
        }

        public event EventHandler AutomationPopulated;
        /// <summary>
        /// Does nothing when there are no subscribers; otherwise each handler receives this
        /// instance and EventArgs.Empty.
        /// </summary>
        public void RaiseAutomationPopulated()
        {
            if (AutomationPopulated != null)
            {
                AutomationPopulated(this, EventArgs.Empty);
            }
        }
        #endregion automation events

        #region automation properties

        /// <summary>
        /// Returns null rather than throwing for an unknown name; a null name makes
        /// Dictionary.ContainsKey throw ArgumentNullException.
        /// </summary>
        public BenchVueAutomationProperty GetAutomationProperty(string propertyString)
        {
            if (_Properties.ContainsKey(propertyString))
            {
                return _Properties[propertyString];
            }
            return null;
        }

        public override IBenchVueAutomationApplication ApplicationMetaData
        {
            get { return _appMetaData; }
        }

        public virtual void PopulateAutomationProperties()
        {

        }

        /// <summary>
        /// Method used to determine if the application can respond to automation requests.  Should be overridden by all sub-classes
        /// </summary>
        public override ArgMap AppCanRespondToAutomation()
        {
            // This default reports NoError, so an app that does not override it always reports
            // that it can respond.
            return MakeReturnArgmap((int)AutomationLayerError.NoError);
        }

        /// <summary>
        /// Listener for whenever an automation sequence is stopped
        /// </summary>
        private void OnAutomationSequenceStopped(object sender, EventArgs e)
        {
            //Blackout the app when automation is in progress
            lock (_BlackoutLock)
            {
                // A stop without a preceding start leaves the blackout untouched, because the flag
                // is still false.
                if (AutomationInProgress)
                {
                    BaseServiceLocator.Resolve<BaseBlackoutManager>().HideBlackout("AutomationInProgress");
                    AutomationInProgress = false;
                }
            }
        }

        /// <summary>
        /// Listener for when an automation sequence is started
        /// </summary>
        private void OnAutomationSequenceStarted(object sender, EventArgs e)
        {
            //Blackout the app when automation is in progress
            lock (_BlackoutLock)
            {
                // Show and hide use the same key, so the stop handler removes exactly this
                // blackout.
                BaseServiceLocator.Resolve<BaseBlackoutManager>().ShowBlackout("AutomationInProgress", new BaseBlackout("AutomationInProgress"));
                AutomationInProgress = true;
            }
        }

        /// <summary>
        /// Because CCL attributes are static, they need a static way to return translated strings based on the language 
        /// being used in the app.  This gets all of the language strings based on properties defined in the Resources file
        /// </summary>
        public Dictionary<enumLanguages, string> GetAllLanguageString<TProperty>(Expression<Func<TProperty>> propertyExpression)
        {
            // Only a property access such as () => Strings.Title passes this check; a field access
            // or a method call throws ArgumentException.
            var resourceName = (propertyExpression.Body as MemberExpression);
            if (resourceName == null || !(resourceName.Member is PropertyInfo))
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture,
                    "Expression must be of the form 'Strings.PropertyName'. Invalid expression '{0}'.",
                    propertyExpression), "propertyBLOCKED EXPRESSION;");
            }
            // The resource base name is the full name of the type the property was reflected from,
            // so the resources must carry that name and live in that type's assembly.
            var actualDerivedClass = resourceName.Member.ReflectedType.FullName;
            ResourceManager rm = null;

            // Passing true makes GetType throw when the type cannot be loaded, instead of
            // returning null.
            Type type_to_load = Type.GetType(resourceName.Member.ReflectedType.AssemblyQualifiedName, true);
            rm = new ResourceManager(actualDerivedClass, Assembly.GetAssembly(type_to_load));

            // The property name serves both as the resource key and as the fallback text.
            var key = resourceName.Member.Name;

            var resultStringArray = new Dictionary<enumLanguages, string>();

            var enumVals = Enum.GetValues(typeof(enumLanguages));
            // Every enumLanguages value is tried, and a value with no culture mapping gets no
            // entry in the result.
            foreach (enumLanguages culture in enumVals)
            {
                var culture_to_apply = GetCultureInfo(culture);
                if (culture_to_apply != null)
                {
                    var cultureString = rm.GetString(key, culture_to_apply);
                    if (String.IsNullOrEmpty(cultureString))   //fall back to the resource key
                    {
                        cultureString = key;
                    }

                    // Example: with key Title and no Japanese text, Title is stored under
                    // Japanese, so every mapped language ends up with a non-empty value.
                    resultStringArray[culture] = cultureString;
                }
                culture_to_apply = null;
            }

            return resultStringArray;
        }

        /// <summary>
        /// Gets default culture info from the enum
        /// </summary>
        protected static CultureInfo GetCultureInfo(enumLanguages eLang)
        {
            // An enum value not listed below leaves culture null, and GetAllLanguageString skips
            // that language.
            CultureInfo culture = null;
            switch (eLang)
            {
                case enumLanguages.English_US:
                    culture = new CultureInfo("en-US");
                    break;

                case enumLanguages.French:
                    culture = new CultureInfo("fr-FR");
                    break;

                case enumLanguages.German:
                    culture = new CultureInfo("de-DE");
                    break;
               
                case enumLanguages.Japanese:
                    culture = new CultureInfo("ja-JP");
                    break;

                case enumLanguages.Korean:
                    culture = new CultureInfo("ko-KR");
                    break;

                case enumLanguages.SimplifiedChinese:
                    culture = new CultureInfo("zh-CHS");
                    break;

                case enumLanguages.Russian:
                    culture = new CultureInfo("ru-RU");
                    break;
            }
            return culture;
        }
        #endregion automation properties

        #region scpi move in here
        public override ArgMap SendSCPI(string cmd, bool isQuery, bool clearErrors, SCPISequenceStepReturnType returnType)
        {
            string[] errorMessages = null;
            ArgMap retMap = new ArgMap();
            try
            {
                // The command is sent first. When clearErrors is set, the instrument's error queue
                // is read right after, before the reply is parsed.
                var responseString = BaseServiceLocator.BaseInstrumentManager.SendSCPI(cmd, isQuery);

                if (clearErrors)
                {
                    errorMessages = BaseServiceLocator.BaseInstrumentManager.GetAllErrors();
                }

                if (isQuery)
                {
                    // A returnType other than these three leaves SCPIReturnValue unset.
                    switch (returnType)
                    {
                        case SCPISequenceStepReturnType.Boolean:
                            responseString = responseString.ToLowerInvariant();
                            // The replies "0" and "1" map directly. Any other text goes to
                            // Boolean.Parse, which throws FormatException for anything but true or
                            // false and sends control to the catch below.
                            if (responseString.Equals("0"))
                            {
                                retMap["SCPIReturnValue"] = false;
                            }
                            else if (responseString.Equals("1"))
                            {
                                retMap["SCPIReturnValue"] = true;
                            }
                            else
                            {
                                retMap["SCPIReturnValue"] = Boolean.Parse(responseString);
                            }
                            break;
                        case SCPISequenceStepReturnType.Float:
                            // Invariant culture fixes the decimal point, so "1.5E+3" becomes 1500
                            // whatever the PC's locale.
                            retMap["SCPIReturnValue"] = Double.Parse(responseString, CultureInfo.InvariantCulture);
                            break;
                        case SCPISequenceStepReturnType.Text:
                            retMap["SCPIReturnValue"] = responseString;
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // Reading the error queue here is best effort: a second failure is swallowed, so
                // the original exception is the one that propagates.
                try
                {
                    if (clearErrors)
                    {
                        errorMessages = BaseServiceLocator.BaseInstrumentManager.GetAllErrors();
                        if (errorMessages.Length > 0)
                        {
                            ArgList errorList = new ArgList();
                            foreach (var msg in errorMessages)
                            {
                                errorList.Add(msg);
                            }
                            retMap["SCPIErrorList"] = errorList;
                        }
                    }
                }
                catch (Exception)
                {
                    //do nothing ... 
                }
                // A bare throw keeps the original exception and its stack trace.
                throw;
            }
            // Reached only on success; an empty error array adds no SCPIErrorList entry.
            if (errorMessages != null && errorMessages.Length > 0)
            {
                ArgList errorList = new ArgList();
                foreach (var msg in errorMessages)
                {
                    errorList.Add(msg);
                }
                retMap["SCPIErrorList"] = errorList;
            }

            return retMap;
        }
        #endregion scpi move in here

        public override void RefreshSettings()
        {
        }
    }
}
