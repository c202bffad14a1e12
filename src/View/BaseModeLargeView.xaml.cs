using System;

namespace Keysight.BenchVue.Common.ApplicationBase.View
{
    using Model;
    public class BaseModeLargeView : BaseModeView
    {
        #region Constructor

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public BaseModeLargeView() : base()
        {
            ApplicationSize = ApplicationSize.Large;
        }

        #endregion Constructor

        #region Protected Implementation

        /// <summary>
        /// Raises the Initialized event.
        /// </summary>
        /// <param name="e">The event arguments</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }

        #endregion Protected Implementation
    }
}
