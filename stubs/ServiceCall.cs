/*
 * Part of the service stand-ins: one asynchronous call, run on a worker thread as a remote service
 * answers, with the callback invoked on that thread once the answer is ready.
 */
namespace Talrotro.Api
{
    using System;
    using System.Threading;

    internal class ServiceCall<T> : IAsyncResult
    {
        private readonly ManualResetEvent _done = new ManualResetEvent(false);
        private T _result;
        private Exception _error;

        private ServiceCall(object asyncState)
        {
            AsyncState = asyncState;
        }

        public object AsyncState { get; }
        public WaitHandle AsyncWaitHandle => _done;
        public bool CompletedSynchronously => false;
        public bool IsCompleted { get; private set; }

        public static IAsyncResult Begin(Func<T> work, AsyncCallback callback, object asyncState)
        {
            var call = new ServiceCall<T>(asyncState);
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    call._result = work();
                }
                catch (Exception e)
                {
                    call._error = e;
                }
                call.IsCompleted = true;
                call._done.Set();
                callback?.Invoke(call);
            });
            return call;
        }

        /// <summary>
        /// Waits for the answer; a failed call throws what the wrap function makes of its error.
        /// </summary>
        public static T End(IAsyncResult result, Func<Exception, Exception> wrap)
        {
            var call = (ServiceCall<T>)result;
            call._done.WaitOne();
            if (call._error != null)
                throw wrap(call._error);
            return call._result;
        }
    }
}
