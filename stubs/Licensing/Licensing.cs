// Stand-in for the suite's licence manager (Keysight.BenchVue.Common.Licensing). The licence server is
// not here: this stand-in always refuses, it licenses no feature it is given.
using System;
using System.Collections.Generic;

namespace Keysight.BenchVue.Common.Licensing
{
    public class AgtAppFeatureItem
    {
    }

    public class AgilentLicenseEventArgs : EventArgs
    {
        public object LicenseInfo { get; set; }
    }

    public class AgtLicenseMgr
    {
        private static readonly AgtLicenseMgr _instance = new AgtLicenseMgr();
        private readonly List<AgtAppFeatureItem> _features = new List<AgtAppFeatureItem>();

        public static AgtLicenseMgr Instance
        {
            get { return _instance; }
        }

        public void Init() { }

        public void AddAppFeatures(AgtAppFeatureItem[] features)
        {
            _features.AddRange(features);
        }

        public void Finish()
        {
            _features.Clear();
        }
    }
}
