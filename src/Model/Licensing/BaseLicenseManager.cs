using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Keysight.BenchVue.Common.Licensing;
using Keysight.BenchVue.Common.TypeSystem;

namespace Keysight.BenchVue.Common.ApplicationBase.Model.Licensing
{
    public class BaseLicenseManager : BaseModel
    {        
        protected static volatile BaseLicenseManager _BaseInstance;
        protected static object syncRoot = new object();

        /// <summary>
        /// Indicate if global license is logically enabled regardless if a license has been installed or not.
        /// This is used to indicate if the global license is activated at app start up and during startup license is not yet installed.
        /// </summary>
        public bool IsGlobalLicenseEnabled { get; set; }

        /// <summary>
        /// Event that is raised when a custom defined license changed and requries that the UI be redraw so that the new changes are reflected.
        /// </summary>
        public event EventHandler LicensesChanged;

        /// <summary>
        /// Flag indicating if we have shown a message to the user that trials have expired.
        /// </summary>
        public Boolean TrialExpiredWarningFlag { get; set; }

        /// <summary>
        /// Flag indicating if we should enable pro version of the app. You can still use this flag even if you do not have individual license by 
        /// just setting this to true.
        /// </summary>
        public bool IsProVersionLicensed { get; set; }

        #region Initialization
        protected BaseLicenseManager()
        {
            TrialExpiredWarningFlag = false;
            Init();
        }

        public virtual void Init()
        {
            try
            {
                //If the licensing service exists and we add our licenses
                if (Utility.DoesLicensingServiceExist())
                {
                    //Setup license manager for standalone native app.
                    AgtLicenseMgr.Instance.Init();
                    IList<AgtAppFeatureItem> licenses = new List<AgtAppFeatureItem>();
                    try
                    {
                        AddLicenses(licenses);
                    }
                    catch (Exception e)
                    {
                        BenchVueLogger.Instance.LogError($"Exception when adding custom license: {e.ToString()}");
                    }

                    //Add the licenses to the feature list
                    AgtLicenseMgr.Instance.AddAppFeatures(licenses.ToArray());
                }
            }
            catch (Exception)
            {
            }
        }

        protected virtual void AddLicenses(IList<AgtAppFeatureItem> features)
        {
        }

        protected void Instance_LicenseInstalledEvent(object sender, AgilentLicenseEventArgs e) // AgilentLicenseEventArgs
        {
            Console.WriteLine("Installed" + e.LicenseInfo.ToString());
            CheckLicensing();
        }

        protected void Instance_LicenseRemovedEvent(object sender, AgilentLicenseEventArgs e) // AgilentLicenseEventArgs
        {
            Console.WriteLine("Removed" + e.LicenseInfo.ToString());
            CheckLicensing();
        }


        #endregion
        #region public functions

        public void CheckLicensing()
        {
            try
            {
                ShellServiceProxy proxy = new ShellServiceProxy();
            }
            catch
            {
                BenchVueLogger.Instance.Log("Global Licensing not initialized.");
            }

            try
            {
                CheckLicenseStatusWithService();
            }
            catch (Exception e)
            {
                BenchVueLogger.Instance.LogError($"Exception when checking custom license: {e.ToString()}" );
            }

            if (LicensesChanged != null)
            {
                LicensesChanged(this, null);
            }
        }

        protected virtual void CheckLicenseStatusWithService()
        {
        }

        public void ShellLicenseMessage(Boolean enableAll)
        {
            IsGlobalLicenseEnabled = enableAll;
            IsProVersionLicensed = enableAll;
            try
            {
                EnableLicenses(enableAll);
            }
            catch (Exception e)
            {
                BenchVueLogger.Instance.LogError($"Exception when EnableCustomLicense: {e.ToString()}");
            }
            CheckLicensing();
        }

        public virtual void EnableLicenses(bool enable)
        {
        }

        #endregion Public Methods

        #region Destroy
        public override void OnApplicationClosing()
        {
            Shutdown();
        }

        public override void WaitForApplicationClosingTasksToComplete()
        {
            // No threads running...
        }

        protected virtual void Shutdown()
        {
            if (Utility.DoesLicensingServiceExist())
            {
                //Shut down license manager for native app.
                AgtLicenseMgr.Instance.Finish();
            }
        }

        #endregion Destroy
    }
}
