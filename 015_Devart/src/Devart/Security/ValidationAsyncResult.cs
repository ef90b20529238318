/*
 * Carries one certificate validation request (context, host, settings, callback) through an
 * asynchronous run and exposes its outcome through IAsyncResult. Complete stores the error and
 * status, marks the request done, invokes the caller's AsyncCallback and then signals the wait
 * handle if one exists. The wait handle is created only when first requested.
 */
using System;
using System.Threading;

namespace Devart.Security
{
  internal class ValidationAsyncResult : IAsyncResult
  {
    private bool isCompleted;
    bool IAsyncResult.CompletedSynchronously { get { return false; } }

    bool IAsyncResult.IsCompleted { get { return isCompleted; } }

    private object asyncState;
    object IAsyncResult.AsyncState { get { return asyncState; } }

    private System.Threading.ManualResetEvent waitHandle;
    System.Threading.WaitHandle IAsyncResult.AsyncWaitHandle
    {
      get
      {
        // If the handle is first requested after Complete, it starts signaled, so a waiter does
        // not block on an event nobody will set.
        if (waitHandle == null)
        {
          waitHandle = new ManualResetEvent(isCompleted);
          if (isCompleted)
            waitHandle.Set();
        }
        return waitHandle;
      }
    }

    private CertificateContext context;
    public CertificateContext Context { get { return context; } }
    private string host;
    public string Host { get { return host; } }
    private ValidationSettings settings;
    public ValidationSettings Settings { get { return settings; } }
    private ValidationCallback callback;
    public ValidationCallback Callback { get { return callback; } }
    private System.AsyncCallback asyncCallback;
    private bool callbackInvoked;
    public bool IsCallbackInvoked { get { return callbackInvoked; } }
    /// <summary>
    /// This class never reads the flag itself; other code sets it.
    /// </summary>
    public void SetCallbackInvoked(bool value) { callbackInvoked = value; }
    private System.Exception error;
    public System.Exception Error { get { return error; } }
    private CertificateStatus status;
    public CertificateStatus Status { get { return status; } }

    public ValidationAsyncResult(
      CertificateContext context,
      string host,
      ValidationSettings settings,
      ValidationCallback callback,
      System.AsyncCallback asyncCallback,
      object state)
    {
      this.context = context;
      this.host = host;
      this.settings = settings;
      this.callback = callback;
      asyncState = state;
      this.asyncCallback = asyncCallback;

      waitHandle = null;
      callbackInvoked = false;
    }

    internal void Complete(System.Exception exception, CertificateStatus result)
    {
      // Error and Status are stored before the completion flag, so callers that see IsCompleted
      // also see the result.
      error = exception;
      status = result;
      isCompleted = true;
      // The callback runs before the handle is set, so a thread woken by the handle knows the
      // callback has returned.
      if (asyncCallback != null)
        asyncCallback(this);
      if (waitHandle != null)
        waitHandle.Set();
    }
  }
}
