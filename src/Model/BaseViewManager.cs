using Keysight.BenchVue.Common.UI.ViewModels;
using Keysight.BenchVue.Common.ApplicationBase.ViewModel;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace Keysight.BenchVue.Common.ApplicationBase.Model
{
    public class BaseViewManager : BaseModel
    {
        protected static volatile BaseViewManager _BaseInstance;
        public Control MainWindowView { get; set; }
        public Control MainWindowContentView { get; set; }
        public Common.TypeSystem.ViewModelBase MainWindowContentViewModel { get; set; }
        public Control BottomRibbonView { set; get; }
        public CommonBottomRibbonViewModel BottomRibbonViewModel { get; set; }
        public BaseViewManager()
        {
            Views = new Dictionary<string, BaseViewInfo>();
        }

        /// <summary>
        /// All the views, keyed in the mode it belongs to
        /// </summary>
        public Dictionary<string, BaseViewInfo> Views
        {
            get;
            set;
        }

        protected static object SyncRoot = new object();
    }

    public class BaseViewInfo
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public BaseViewInfo()
        {
            LargeViews = new List<Control>();
            SmallViews = new List<Control>();
        }
        
        /// <summary>
        /// Contains all the internal large window views for this mode. Typically it's a list of 1 view.
        /// </summary>
        public List<Control> LargeViews { get; set; }

        /// <summary>
        /// Contains all the internal small window views for this mode. Typically it's a list of 1 view.
        /// </summary>
        public List<Control> SmallViews { get; set; }

        /// <summary>
        /// ViewModel for the mode
        /// </summary>
        public BaseModeViewModel ViewModel { get; set; }    // Set the correct type if UI views use it

        /// <summary>
        /// Model for the mode
        /// </summary>
        public BaseModeModel Model { get; set; }   // Set the correct type if views use it
    }
}
