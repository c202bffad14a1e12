using System;

namespace Keysight.BenchVue.Common.ApplicationBase.View
{
    using Model;
    public class BaseModeSmallView : BaseModeView
    {
        #region Constructor

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public BaseModeSmallView() : base()
        {
            ApplicationSize = ApplicationSize.Small;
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
