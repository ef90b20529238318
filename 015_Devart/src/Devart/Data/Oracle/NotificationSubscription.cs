using System;

namespace Devart.Data.Oracle
{
    /// <summary>
    /// Represents a dependency object to the OracleNotification object.
    /// </summary>
    internal class NotificationSubscription : IDisposable
    {
	    private IntPtr statementHandle = new IntPtr(0);
	    private OracleDependency dependency;
	
	    /// <summary>
	    /// Attaches itself to the dependency at once, so dependency must not be null. Both Dispose
	    /// paths detach it again.
	    /// </summary>
	    internal NotificationSubscription(OracleDependency dependency)
	    {
            this.dependency = dependency;
		    dependency.AttachCommand(this);
	    }
			
	    internal void Register(CharValue statement)
	    {
		    // A non-zero handle marks this subscription as registered, and later calls return
		    // without touching the dependency. The handle is stored before the dependency
		    // registers on the statement's connection context and attaches to the statement.
		    if (statementHandle != new IntPtr(0))
			    return;
		
		    statementHandle = statement.GetHandle();
		    dependency.Register((ConnectionContext)statement.GetContext());
		
            dependency.AttachToStatement(statement);
	    }

        /// <summary>
        /// Goes straight to the dependency and neither checks nor sets the handle used by Register.
        /// </summary>
        internal void RegisterNamed(CharValue statement, string query)
		{
            dependency.TrackQuery(statement, query);
	    }

	    #region IDisposable Members
        /// <summary>
	    /// Diposes the object.
	    /// </summary>
	    /// <filterpriority>2</filterpriority>
        ~NotificationSubscription()
	    {			
		    // Both the finalizer and Dispose detach from the dependency. Dispose suppresses
		    // finalization, so on that path detaching runs once.
		    this.Dispose(false);
	    }
		
	    void IDisposable.Dispose()
	    {			
		    this.Dispose(true);
            GC.SuppressFinalize(this);
	    }
  
	    private void Dispose(bool disposing)
	    {
            dependency.DetachCommand(this);
        }
  
        private void CheckNotRegistered(string propertyName)
        { 
            // Setters throw once the dependency holds a non-zero subscription handle, so every
            // setting must be made before registration. With no dependency, nothing is checked.
            if (dependency != null && dependency.SubscriptionHandle.Handle != new IntPtr(0))
                throw new Exception(string.Format("Cannot change property {0} after subscription registration", propertyName));
        }
	    #endregion

        #region Public properties
        /// <summary>
        /// Indicates whether a notification should be sent only once
        /// </summary>
	    public bool IsNotifiedOnce
	    {
		    get { return dependency.IsAutoDisposable; }
		    set 
		    {
			    CheckNotRegistered("IsNotifiedOnce");
			    dependency.IsAutoDisposable = value; 
		    }
	    }
        /// <summary>
        /// Gets or sets a value which indicates whether to set the infinite timeout 
        /// for the notification or specifying that the notifications should not expire.
        /// </summary>
	    public bool IsPersistent
	    {
		    // Backed by dependency.IncludeRowData.
		    get { return dependency.IncludeRowData; }
		    set 
		    { 
			    CheckNotRegistered("IsPersistent");
			    dependency.IncludeRowData = value; 
		    }
	    }
        /// <summary>
        /// Gets or sets the time interval in seconds in which the notification should expire.
        /// </summary>
	    public int Timeout
	    {
		    get { return dependency.Timeout; }
		    set 
		    { 
			    CheckNotRegistered("Timeout");
			    dependency.Timeout = value; 
		    }
	    }
        /// <summary>
        /// Gets or sets a value which indicates what operation ( i.e. INSERT | UPDATE | DELETE | TRUNCATE )
        /// for which the notification should be sent for.
        /// </summary>
        public NotificationOperations Operations
	    {
		    get { return dependency.ChangeTypes; }
		    set 
		    { 
			    CheckNotRegistered("Operations");
			    dependency.ChangeTypes = value; 
		    }
	    }
        /// <summary>
        /// Gets or sets a value which indicates whether row level details are 
        /// to be generated using ROWID or PKID when receiving a notification.
        /// </summary>
	    public bool RowLevelDetails
	    {
		    get { return dependency.IsExtendedMode; }
		    set 
		    { 
			    CheckNotRegistered("RowLevelDetails");
			    dependency.IsExtendedMode = value; 
		    }
	    }

	    /// <summary>
	    /// Gets or sets a value which indicates how the primary update notification will be received.
	    /// </summary>
	    public NotificationMode QueryBasedNotificationMode
	    {
		    get { return dependency.Mode; }
		    set 
		    { 
			    CheckNotRegistered("QueryBasedNotificationMode");
			    dependency.Mode = value; 
		    }
	    }
  
        /// <summary>
        /// Gets or sets a value which indicates whether the grouping of receiving of the notifications 
        /// should be used on the client.
        /// </summary>
	    public bool GroupingNotificationEnabled
	    {
		    get { return dependency.HasGrouping; }
		    set 
		    { 
			    CheckNotRegistered("GroupingNotificationEnabled");
			    dependency.HasGrouping = value; 
		    }
	    }

        /// <summary>
        /// Gets or sets the type of the grouping of the notifications.
        /// </summary>
	    public GroupingKind GroupingType
	    {
		    get { return dependency.GroupingMode; }
		    set 
		    { 
			    CheckNotRegistered("GroupingType");
			    dependency.GroupingMode = value; 
		    }
	    }

	    /// <summary>
        /// Gets or sets the time interval of the notification grouping.
	    /// </summary>
	    public int GroupingInterval
	    {
		    // Backed by dependency.RepeatCount.
		    get { return dependency.RepeatCount; }
		    set 
		    { 
			    CheckNotRegistered("GroupingInterval");
			    dependency.RepeatCount = value; 
		    }
	    }
        #endregion
    }
}
