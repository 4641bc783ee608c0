using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace DhtWmc.Code
{
    /// <summary>
    /// The WPF version: calls from the audio events are handed to the dispatcher of the
    /// application's thread, which runs the window. The Media Center version is in 001.
    /// </summary>
    public class DeferredInvokeHelper : ISynchronizeInvoke
    {
        Dispatcher dispatcher = Application.Current.Dispatcher;

        #region ISynchronizeInvoke Members

        /// <summary>
        /// Queues the call on the window's thread and returns immediately with null, so there is no
        /// result to wait on.
        /// </summary>
        public IAsyncResult BeginInvoke(Delegate method, object[] args)
        {
            this.dispatcher.BeginInvoke(method, args);

            return null;
        }

        /// <summary>
        /// Only the fire-and-forget BeginInvoke path is supported.
        /// </summary>
        public object EndInvoke(IAsyncResult result)
        {
            throw new NotSupportedException();
        }

        public object Invoke(Delegate method, object[] args)
        {
            throw new NotSupportedException();
        }

        public bool InvokeRequired
        {
            // True whenever the caller is not on the window's thread.
            get { return !this.dispatcher.CheckAccess(); }
        }

        #endregion
    }
}
