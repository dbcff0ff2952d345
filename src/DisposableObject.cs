using System;

namespace ToolBox
{
    // Base implementation of IDisposable
    // do not override call Dispose instead
    public abstract class DisposableObject : IDisposable {

        /// <summary>
        /// Called at most once, and only through the public Dispose, never from the finalizer.
        /// </summary>
        protected abstract void DisposeManagedResources();

        public bool Disposed { get; private set; }

        
        protected DisposableObject()
        {
        }

        // The bulk of the clean-up code is implemented in Dispose(bool)
        // This method is called by the public Dispose method and the Finalize method.
        private void Dispose(bool disposing)
        {
            // This guard makes repeated Dispose calls and a finalizer run after Dispose into
            // no-ops.
            if (Disposed)
              return;

              // If disposing equals true, the method has been called directly or indirectly by a user's code. Managed and unmanaged resources can be disposed.
              // If disposing equals false, the method has been called by the runtime from inside the finalizer and you should not reference other objects. Only unmanaged resources can be disposed.
            if (disposing) // Code to dispose the managed resources of the class
                DisposeManagedResources();

            DisposeUnmanagedResources(); // Code to dispose the un-managed resources of the class
            // Set only after cleanup succeeded, so an exception during cleanup leaves Disposed
            // false.
            Disposed = true;
        }

        public void Dispose()
        {
            // Call the private Dispose(bool) helper method.
            // Do not make this method virtual.
            // A derived class should not be able to override this method.
            Dispose(true);

            // Take yourself off the Finalization queue
            // to prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        // Destructor for DisposableObject
        // This object will be cleaned up by the Dispose method.
        ~DisposableObject()
        {
            // Passes false so that managed objects, which may already have been finalized, are not
            // touched.
            Dispose(false);
        }

        // Dispose unmanaged resources, can be overriden if you have unmanaged resources to dispose
        protected virtual void DisposeUnmanagedResources()
        {
            // Nothing to do
        }
    }
}
