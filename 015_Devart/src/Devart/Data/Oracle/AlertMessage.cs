namespace Devart.Data.Oracle
{
  ///<summary>
  /// An alert received from the database.
  /// </summary>
  public class AlertMessage
  {
		/// <summary>
		/// Immutable; set once by WaitForMessage from the WAITANY output parameters.
		/// </summary>
		private readonly string FMessage;

		private readonly string FAlertName;

    public AlertMessage(string alertName, string message)
		{
			FMessage = message;
			FAlertName = alertName;
		}

		/// <summary>
		/// Name of the alert.
		/// </summary>
		public string Name
		{
			get { return FAlertName; }
		}

		/// <summary>
		/// Message of the alert.
		/// </summary>
		public string Message
		{
			get { return FMessage; }
		}

    /// <summary>
    /// Returns alert name and the message.
    /// </summary>
    public override string ToString()
    {
      // Formats as "name: message", e.g. "ORDERS: 42".
      return Name + ": " + Message;
    }
  }
}
