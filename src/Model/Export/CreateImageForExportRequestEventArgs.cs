/*
 * Carries a request to create an exported image: the target, the destination path, the image
 * format and whether to show the file in the file explorer afterwards.
 */
using Keysight.BenchVue.Common.TypeSystem;

namespace Keysight.BenchVue.Common.ApplicationBase.Model.Export
{
    using System;
    using System.Drawing.Imaging;

    public class CreateImageForExportRequestEventArgs : EventArgs
    {
        public string FilePath { get; set; }

        public BenchInteropExportTargets Target { get; set; }

        public ImageFormat FileType { get; set; }

        /// <summary>
        /// Opens the file explorer to show the exported file
        /// </summary>
        public bool OpenExplorer { get; set; }

        /// <summary>
        /// openExplorer defaults to true; the email path passes false, and the clipboard path
        /// passes null for both the path and the format.
        /// </summary>
        public CreateImageForExportRequestEventArgs(string filePath, ImageFormat fileType,
            BenchInteropExportTargets target, bool openExplorer = true)
        {
            FilePath = filePath;
            Target = target;
            FileType = fileType;
            OpenExplorer = openExplorer;
        }
    }
}
