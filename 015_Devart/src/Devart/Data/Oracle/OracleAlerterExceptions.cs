using System;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// Provides data for a received alert.
  /// </summary>
  public class AlertReceivedEventArgs : EventArgs
  {
    /// <summary>
    /// Immutable payload for the MessageReceived event.
    /// </summary>
    private readonly string message;
    private readonly string alertName;

    public AlertReceivedEventArgs(string alertName, string message)
    {
      this.message = message;
      this.alertName = alertName;
    }

    /// <summary>
    /// Returns a message.
    /// </summary>
    public string Message
    {
      get { return message; }
    }

    /// <summary>
    /// Returns a name of the alert.
    /// </summary>
    public string AlertName
    {
      get { return alertName; }
    }
  }

  /// <summary>
  /// Provides data for the timeout and stop notifications of the alerter.
  /// </summary>
  public class WaitEventArgs : EventArgs
  {
    /// <summary>
    /// Carries no data; the event itself is the notification.
    /// </summary>
    public WaitEventArgs(): base()
    {}
  }

  /// <summary>
  /// Provides data for an error that occurred in the alerter.
  /// </summary>
  public class AlertErrorEventArgs : EventArgs
  {
    /// <summary>
    /// The exception caught by the polling loop, passed unchanged to handlers.
    /// </summary>
    Exception exception;

    public AlertErrorEventArgs(Exception exception)
    {
      this.exception = exception;
    }

    /// <summary>
    /// Returns an exception that is caused an error.
    /// </summary>
    public Exception Error
    {
      get { return exception; }
    }
  }
}
