/*
 * Adapts Media Center's Application.DeferredInvoke to ISynchronizeInvoke, so code that expects
 * that interface can post work onto the application thread. BeginInvoke wraps the delegate and its
 * arguments in a DeferredCallWrapper and queues the wrapper's DoWork. The call later runs through
 * DynamicInvoke with the stored arguments.
 */
using System;
using Microsoft.MediaCenter.UI;
using System.ComponentModel;


namespace DhtWmc.Code
{
    public delegate void dlgtDoWork(object nullArgs);

    class DeferredCallWrapper : IDisposable
    {
        Delegate methodToCall;
        object[] args;

        /// <summary>
        /// Once Dispose sets this, a call still waiting in the queue does nothing when it runs.
        /// </summary>
        bool isDisposed = false;

        public DeferredCallWrapper(Delegate methodToCall, object[] args)
        {
            this.methodToCall = methodToCall;
            this.args = args;
        }

        public void Dispose()
        {
            this.isDisposed = true;
        }

        /// <summary>
        /// The queued argument is ignored and the stored args are passed instead. Their count and
        /// types must match the wrapped delegate, or DynamicInvoke throws.
        /// </summary>
        public void DoWork(object nullArgs)
        {
            if (!this.isDisposed)
            {
                this.methodToCall.DynamicInvoke(args);
            }
        }
    }

    public class DeferredInvokeHelper : ISynchronizeInvoke
    {

        #region ISynchronizeInvoke Members

        public IAsyncResult BeginInvoke(Delegate method, object[] args)
        {
            DeferredCallWrapper dcw = new DeferredCallWrapper(method, args);
            Application.DeferredInvoke(dcw.DoWork);

            // Returns null rather than an IAsyncResult, so there is nothing to hand to EndInvoke,
            // which throws in any case.
            return null;

        }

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
            // True whenever the caller is not on the Media Center application thread.
            get { return !Application.IsApplicationThread; }
        }

        #endregion
    }

}
