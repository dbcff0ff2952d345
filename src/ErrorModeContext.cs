/*
 * Sets the process-wide Windows error mode for a scope and restores the previous mode on Dispose,
 * or in the finalizer if Dispose is never called, so it belongs in a using block.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;

namespace ToolBox
{   
    public class ErrorModeContext : IDisposable
    {
        readonly int oldMode;
        [DllImport("kernel32.dll")]
        static extern int SetErrorMode(int mode);

        public ErrorModeContext(ErrorModes mode)
        {
            oldMode = SetErrorMode((int)mode);
        }

        ~ErrorModeContext() 
        {
            this.Dispose(false);
        }

        void Dispose(bool disposing)
        {
            SetErrorMode(oldMode);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
