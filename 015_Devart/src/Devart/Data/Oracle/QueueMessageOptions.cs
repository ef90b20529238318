/*
 * Defines three option holders for queue work: MessageProperties describes one message, while
 * DequeueOptions and EnqueueOptions configure a dequeue or enqueue call. Each class keeps its
 * settings in private fields with initial defaults, has constructors that overwrite some of them,
 * and overrides Equals, GetHashCode and ToString. Equals compares settings field by field, with
 * payloads compared by their ToString text, and GetHashCode XORs the field hashes together. Each
 * class carries a TypeConverter attribute naming a converter.
 */
using System;
using System.ComponentModel;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// Holds the properties of one queue message. Priority defaults to 1, RetryCount to -1 and
  /// MessageState to Persistent; Expiration and Attempts default to 0.
  /// </summary>
  [TypeConverter(typeof(PartitionOptionsConverter))]
  public class MessageProperties
  {
    // Fields
    private int              _Expiration;
    private string           _Correlation             = null;
    private int              _Attempts;
    private string           _ExceptionQueue          = null;
    /// <summary>
    /// Holds DateTime.MinValue until code inside this assembly sets it.
    /// </summary>
    private DateTime         _EnqueueTime;
    private MessageSignature _Signature;
    /// <summary>
    /// Starts null, but the Agent getter replaces null with a new OracleQueueAgent on first read,
    /// so the property never returns null.
    /// </summary>
    private OracleQueueAgent     _Agent                   = null;
    /// <summary>
    /// Starts as a RawPayload wrapping null rather than a null reference, so Payload is non-null
    /// unless a caller assigns null.
    /// </summary>
    private RawPayload       _Payload                 = new RawPayload(null);
    private string           _OriginalMessageId       = null;
    private int              _Priority                = 1;
    private int              _RetryCount              = -1;
    /// <summary>
    /// The Recipients getter recreates this list if it has been set to null.
    /// </summary>
    private AgentList        _Recipients              = new AgentList();
    private OracleQueueDeliveryMode     _MessageState            = OracleQueueDeliveryMode.Persistent;
    
    // Constructors
    public MessageProperties()
    {
    }

    /// <summary>
    /// Fields not passed keep their initial values; for example, RetryCount stays -1 and
    /// MessageState stays Persistent.
    /// </summary>
    public MessageProperties(int Priority, int Expiration)
    {
      this._Priority             = Priority;
      this._Expiration           = Expiration;
    }

    public MessageProperties(int Priority, int Expiration, int RetryCount, string Correlation)
    {
      this._Priority             = Priority;
      this._Expiration           = Expiration;
      this._RetryCount           = RetryCount;
      this._Correlation          = Correlation;
    }

    /// <summary>
    /// Recipients are appended one by one to the list made by the field initializer, and a null
    /// array throws NullReferenceException in the foreach. The byte array is wrapped in a new
    /// RawPayload.
    /// </summary>
    public MessageProperties(int Priority, int Expiration, int RetryCount, string Correlation, 
          OracleQueueAgent[] Recipients, string ExceptionQueue, OracleQueueAgent Agent, byte[] Payload, 
          OracleQueueDeliveryMode MessageState)
    {
      this._Priority             = Priority;
      this._Expiration           = Expiration;
      this._RetryCount           = RetryCount;
      this._Correlation          = Correlation;

      foreach (OracleQueueAgent Recipient in Recipients)
        this.Recipients.Add(Recipient);
      this._ExceptionQueue       = ExceptionQueue;
      this._Agent                = Agent;
      this._Payload              = new RawPayload(Payload);
      this._MessageState         = MessageState;
    }

    /// <summary>
    /// Unlike the byte[] overload, this one stores the RawPayload as given, so it may be null.
    /// </summary>
    public MessageProperties(int Priority, int Expiration, int RetryCount, string Correlation, 
          OracleQueueAgent[] Recipients, string ExceptionQueue, OracleQueueAgent Agent, RawPayload Payload, 
          OracleQueueDeliveryMode MessageState)
    {
      this._Priority             = Priority;
      this._Expiration           = Expiration;
      this._RetryCount           = RetryCount;
      this._Correlation          = Correlation;

      foreach (OracleQueueAgent Recipient in Recipients)
        this.Recipients.Add(Recipient);
      this._ExceptionQueue       = ExceptionQueue;
      this._Agent                = Agent;
      this._Payload              = Payload;
      this._MessageState         = MessageState;
    }

    /// <summary>
    /// This overload leaves Payload empty (no message id).
    /// </summary>
    public MessageProperties(int Priority, int Expiration, int RetryCount, string Correlation, 
          OracleQueueAgent[] Recipients, string ExceptionQueue, OracleQueueAgent Agent, OracleQueueDeliveryMode MessageState)
    {
      this._Priority             = Priority;
      this._Expiration           = Expiration;
      this._RetryCount           = RetryCount;
      this._Correlation          = Correlation;

      // As in the other overloads, a null Recipients array throws here.
      foreach (OracleQueueAgent Recipient in Recipients)
        this.Recipients.Add(Recipient);
      this._ExceptionQueue       = ExceptionQueue;
      this._Agent                = Agent;
      this._MessageState         = MessageState;
    }

    /// <summary>
    /// Allows the programmer to determine whether this MessageProperties instance has the 
    /// same value as a specified MessageProperties instance.
    /// </summary>
    /// <param name="value"> A MessageProperties object to test for equality.</param>
    /// <returns> true, if the value of the value parameter is the same as this MessageProperties instance; otherwise, false.</returns>
    public override bool Equals(object value)
    {
      // The non-short-circuit & evaluates every comparison. Agent is read through its getter,
      // which creates an agent on either side when none is set, so an unset Agent compares as a
      // fresh OracleQueueAgent. Payloads match when their ToString texts match, and two null
      // payloads count as equal. Attempts, EnqueueTime, Signature and OriginalMessageId are not
      // compared.
      if (value is MessageProperties) {
        return (this.Priority == ((MessageProperties)value).Priority) & 
               (this.Expiration == ((MessageProperties)value).Expiration) & 
               (this.RetryCount == ((MessageProperties)value).RetryCount) & 
               (this.Correlation == ((MessageProperties)value).Correlation) & 
               AgentList.AreEqual(this.Recipients, ((MessageProperties)value).Recipients) & 
               (this.ExceptionQueue == ((MessageProperties)value).ExceptionQueue) & 
               object.Equals(this.Agent, ((MessageProperties)value).Agent) & 
               ((this.Payload == null ? null : this.Payload.ToString()) == (((MessageProperties)value).Payload == null ? null : ((MessageProperties)value).Payload.ToString())) &
               (this.MessageState == ((MessageProperties)value).MessageState)
          ;
      }
      // Reached for null and other types; object.Equals is reference equality, so the result is
      // false.
      return base.Equals(value);
    }

    /// <summary>
    /// Returns the hash code.
    /// </summary>
    public override int GetHashCode()
    {
      // Combines the fields that Equals compares, with a null Correlation, ExceptionQueue or
      // Payload contributing 0. Agent is read through its getter, so it is never null here.
      return this.Priority.GetHashCode() ^ this.Expiration.GetHashCode() ^
              this.RetryCount.GetHashCode() ^ ((this.Correlation == null) ? 0 : this.Correlation.GetHashCode()) ^ 
              this.Recipients.GetHashCode() ^ ((this.ExceptionQueue == null) ? 0 : this.ExceptionQueue.GetHashCode()) ^ 
              this.Agent.GetHashCode() ^ ((this.Payload == null) ? 0 : this.Payload.GetHashCode()) ^ this.MessageState.GetHashCode()
          ;
    }

    /// <summary>
    /// Agent is persisted by the designer only when it differs from a freshly constructed
    /// OracleQueueAgent, compared with object.Equals.
    /// </summary>
    private bool ShouldSerializeAgent()
    {
      return !object.Equals(this.Agent, new OracleQueueAgent());
    }

    private void ResetAgent()
    {
      // Resets Agent to a fresh OracleQueueAgent, the value that ShouldSerializeAgent treats as
      // the default.
      this.Agent = new OracleQueueAgent();
    }

    private bool ShouldSerializeRecipients()
    {
      // The designer persists Recipients only when the list has entries. ResetRecipients empties
      // the same list instance rather than replacing it.
      return Recipients.Count != 0;
    }

    private void ResetRecipients()
    {
      Recipients.Clear();
    }

    /// <summary>
    /// Priority, Expiration and RetryCount take any int without range checks.
    /// </summary>
    public int Priority
    {
      get
      {
        return this._Priority;
      }
      
      set
      {
        this._Priority = value;
      }
    }

    public int Expiration
    {
      get
      {
        return this._Expiration;
      }
      
      set
      {
        this._Expiration = value;
      }
    }

    public int RetryCount
    {
      get
      {
        return this._RetryCount;
      }
      
      set
      {
        this._RetryCount = value;
      }
    }

    /// <summary>
    /// Anyone can read the correlation, but after construction only code in this assembly can set
    /// it. InternalCorrelation returns the same field.
    /// </summary>
    public string Correlation
    {
      get
      {
        return this._Correlation;
      }
      internal set
      {
        this._Correlation = value;
      }
    }

    internal string InternalCorrelation
    {
      get
      {
        return this._Correlation;
      }
    }

    /// <summary>
    /// Starts at 0 and is set only from inside this assembly.
    /// </summary>
    public int Attempts
    {
      get
      {
        return this._Attempts;
      }
      internal set
      {
        this._Attempts = value;
      }
    }

    internal int InternalAttempts
    {
      get
      {
        return this._Attempts;
      }
    }

    /// <summary>
    /// Recreates the list when the field is null, so assigning null is seen as a new empty list on
    /// the next read.
    /// </summary>
    public AgentList Recipients
    {
      get
      {
        if (this._Recipients == null)
          this._Recipients = new AgentList();
        return this._Recipients;
      }
      
      set
      {
        this._Recipients  = value;
      }
    }

    public RawPayload Payload
    {
      get
      {
        return this._Payload;
      }
      
      set
      {
        this._Payload = value;
      }
    }

    /// <summary>
    /// Same lazy pattern: a null field, whether initial or assigned, is replaced by a new
    /// OracleQueueAgent when read.
    /// </summary>
    public OracleQueueAgent Agent
    {
      get
      {
        if (this._Agent == null)
          this._Agent = new OracleQueueAgent();
        return this._Agent;
      }
      
      set
      {
        this._Agent  = value;
      }
    }

    public string ExceptionQueue
    {
      get
      {
        return this._ExceptionQueue;
      }
      
      set
      {
        this._ExceptionQueue = value;
      }
    }

    public DateTime EnqueueTime
    {
      get
      {
        return this._EnqueueTime;
      }
      internal set
      {
        this._EnqueueTime = value;
      }
    }

    internal DateTime InternalEnqueueTime
    {
      get
      {
        return this._EnqueueTime;
      }
    }

    public MessageSignature Signature
    {
      get
      {
        return this._Signature;
      }
      internal set
      {
        this._Signature = value;
      }
    }

    internal MessageSignature InternalSignature
    {
      get
      {
        return this._Signature;
      }
    }

    /// <summary>
    /// Like Correlation, anyone can read it but only this assembly can set it, and
    /// InternalOriginalMessageId returns the same field.
    /// </summary>
    public string OriginalMessageId
    {
      get
      {
        return this._OriginalMessageId;
      }
      internal set
      {
        this._OriginalMessageId = value;
      }
    }

    internal string InternalOriginalMessageId
    {
      get
      {
        return this._OriginalMessageId;
      }
    }

    public OracleQueueDeliveryMode MessageState
    {
      get
      {
        return this._MessageState;
      }
      
      set
      {
        this._MessageState = value;
      }
    }

    /// <summary>
    /// Returns a fixed label rather than any field values.
    /// </summary>
    public override string ToString()
    {
      return "OracleQueueMessageProperties";
    }
  }

  /// <summary>
  /// Defaults: no consumer, message id, correlation or transformation; NextMessage navigation;
  /// Remove mode; OnCommit visibility; Wait of -1; Persistent state; and a RawPayload wrapping
  /// null.
  /// </summary>
  [TypeConverter(typeof(ExtendedOptionsConverter))]
  public class DequeueOptions
  {
    // Fields
    private string         _ConsumerName          = null;
    private RawPayload     _Payload               = new RawPayload(null);
    private string         _MsgId                 = null;
    private string         _CorrelationId         = null;
    private string         _Transformation        = null;
    private NavigationMode _Navigation            = NavigationMode.NextMessage;
    private DequeueMode    _DequeueMode           = DequeueMode.Remove;
    private Visibility     _Visibility            = Visibility.OnCommit;
    private int            _Wait                  = -1;
    private OracleQueueDeliveryMode   _MessageState          = OracleQueueDeliveryMode.Persistent;
    
    // Constructors
    public DequeueOptions()
    {
    }

    /// <summary>
    /// Payload keeps its initial RawPayload(null); the other nine settings come from the arguments.
    /// </summary>
    public DequeueOptions(string ConsumerName, NavigationMode Navigation, DequeueMode DequeueMode, Visibility Visibility, int Wait, string MsgId, string CorrelationId, string Transformation, OracleQueueDeliveryMode MessageState)
    {
      this._ConsumerName        = ConsumerName;
      this._Navigation          = Navigation;
      this._DequeueMode         = DequeueMode;
      this._Visibility          = Visibility;
      this._Wait                = Wait;
      this._MsgId               = MsgId;
      this._CorrelationId       = CorrelationId;
      this._Transformation      = Transformation;
      this._MessageState        = MessageState;
    }

    /// <summary>
    /// The RawPayload is stored as given and may be null.
    /// </summary>
    public DequeueOptions(string ConsumerName, NavigationMode Navigation, DequeueMode DequeueMode, Visibility Visibility, int Wait, RawPayload Payload, string MsgId, string CorrelationId, string Transformation, OracleQueueDeliveryMode MessageState)
    {
      this._ConsumerName        = ConsumerName;
      this._Navigation          = Navigation;
      this._DequeueMode         = DequeueMode;
      this._Visibility          = Visibility;
      this._Wait                = Wait;
      this._Payload             = Payload;
      this._MsgId               = MsgId;
      this._CorrelationId       = CorrelationId;
      this._Transformation      = Transformation;
      this._MessageState        = MessageState;
    }

    /// <summary>
    /// The byte array is wrapped in a new RawPayload.
    /// </summary>
    public DequeueOptions(string ConsumerName, NavigationMode Navigation, DequeueMode DequeueMode, Visibility Visibility, int Wait, byte[] Payload, string MsgId, string CorrelationId, string Transformation, OracleQueueDeliveryMode MessageState)
    {
      this._ConsumerName        = ConsumerName;
      this._Navigation          = Navigation;
      this._DequeueMode         = DequeueMode;
      this._Visibility          = Visibility;
      this._Wait                = Wait;
      this._Payload             = new RawPayload(Payload);
      this._MsgId               = MsgId;
      this._CorrelationId       = CorrelationId;
      this._Transformation      = Transformation;
      this._MessageState        = MessageState;
    }
    
    /// <summary>
    /// Allows the programmer to determine whether this DequeueOptions instance has the 
    /// same value as a specified DequeueOptions instance.
    /// </summary>
    /// <param name="value"> A DequeueOptions object to test for equality.</param>
    /// <returns> true, if the value of the value parameter is the same as this DequeueOptions instance; otherwise, false.</returns>
    public override bool Equals(object value)
    {
      if (value is DequeueOptions) {
        // Compares all ten settings with non-short-circuit &, and compares Payload by its ToString
        // text as MessageProperties does.
        return (this.ConsumerName == ((DequeueOptions)value).ConsumerName) &
               (this.Navigation == ((DequeueOptions)value).Navigation) & 
               (this.DequeueMode == ((DequeueOptions)value).DequeueMode) & 
               (this.Visibility == ((DequeueOptions)value).Visibility) & 
               (this.Wait == ((DequeueOptions)value).Wait) & 
               ((this.Payload == null ? null : this.Payload.ToString()) == (((DequeueOptions)value).Payload == null ? null : ((DequeueOptions)value).Payload.ToString())) &
               (this.MsgId == ((DequeueOptions)value).MsgId) & 
               (this.CorrelationId == ((DequeueOptions)value).CorrelationId) & 
               (this.Transformation == ((DequeueOptions)value).Transformation) & 
               (this.MessageState == ((DequeueOptions)value).MessageState)
          ;
      }
      // Null and other types fall back to reference equality and give false.
      return base.Equals(value);
    }

    /// <summary>
    /// Returns the hash code.
    /// </summary>
    public override int GetHashCode()
    {
      // XOR of the same ten settings, where null strings and a null Payload count as 0.
      return ((this.ConsumerName == null) ? 0 : this.ConsumerName.GetHashCode()) ^ this.Navigation.GetHashCode() ^
              this.DequeueMode.GetHashCode() ^ this.Visibility.GetHashCode() ^ this.Wait.GetHashCode() ^ 
              ((this.Payload == null) ? 0 : this.Payload.GetHashCode()) ^ ((this.MsgId == null) ? 0 : this.MsgId.GetHashCode()) ^ 
              ((this.CorrelationId == null) ? 0 : this.CorrelationId.GetHashCode()) ^ 
              ((this.Transformation == null) ? 0 : this.Transformation.GetHashCode()) ^ this.MessageState.GetHashCode()
          ;
    }

    public string ConsumerName
    {
      get
      {
        return this._ConsumerName;
      }
      
      set
      {
        this._ConsumerName = value;
      }
    }

    public NavigationMode Navigation
    {
      get
      {
        return this._Navigation;
      }
      
      set
      {
        this._Navigation = value;
      }
    }

    public DequeueMode DequeueMode
    {
      get
      {
        return this._DequeueMode;
      }
      
      set
      {
        this._DequeueMode = value;
      }
    }

    public Visibility Visibility
    {
      get
      {
        return this._Visibility;
      }
      
      set
      {
        this._Visibility = value;
      }
    }

    /// <summary>
    /// Stored without validation, so any int, including the -1 default, is kept as given.
    /// </summary>
    public int Wait
    {
      get
      {
        return this._Wait;
      }
      
      set
      {
        this._Wait = value;
      }
    }
  
    public RawPayload Payload
    {
      get
      {
        return this._Payload;
      }
      
      set
      {
        this._Payload = value;
      }
    }

    public string MsgId
    {
      get
      {
        return this._MsgId;
      }
      
      set
      {
        this._MsgId = value;
      }
    }

    public string CorrelationId
    {
      get
      {
        return this._CorrelationId;
      }
      
      set
      {
        this._CorrelationId = value;
      }
    }

    public string Transformation
    {
      get
      {
        return this._Transformation;
      }
      
      set
      {
        this._Transformation = value;
      }
    }

    public OracleQueueDeliveryMode MessageState
    {
      get
      {
        return this._MessageState;
      }
      
      set
      {
        this._MessageState = value;
      }
    }

    /// <summary>
    /// Returns a fixed label rather than any field values.
    /// </summary>
    public override string ToString()
    {
      return "OracleQueueDequeueOptions";
    }
  }

  /// <summary>
  /// Defaults: a RawPayload wrapping null, OnCommit visibility, no correlation, Persistent state,
  /// and DeliveryMode at its zero value because its field has no initializer.
  /// </summary>
  [TypeConverter(typeof(TypeOptionsConverter))]
  public class EnqueueOptions
  {
    // Fields
    private RawPayload   _Payload                 = new RawPayload(null);
    private DeliveryMode _DeliveryMode;
    private string       _Correlation             = null;
    private Visibility   _Visibility              = Visibility.OnCommit;
    private OracleQueueDeliveryMode _MessageState            = OracleQueueDeliveryMode.Persistent;
    
    // Constructors
    public EnqueueOptions()
    {
    }

    /// <summary>
    /// Payload keeps its initial RawPayload(null).
    /// </summary>
    public EnqueueOptions(Visibility Visibility, DeliveryMode DeliveryMode, string Correlation, OracleQueueDeliveryMode MessageState)
    {
      this._Visibility             = Visibility;
      this._DeliveryMode           = DeliveryMode;
      this._Correlation            = Correlation;
      this._MessageState           = MessageState;
    }

    /// <summary>
    /// The byte array is wrapped in a new RawPayload.
    /// </summary>
    public EnqueueOptions(Visibility Visibility, byte[] Payload, DeliveryMode DeliveryMode, string Correlation, OracleQueueDeliveryMode MessageState)
    {
      this._Visibility             = Visibility;
      this._Payload                = new RawPayload(Payload);
      this._DeliveryMode           = DeliveryMode;
      this._Correlation            = Correlation;
      this._MessageState           = MessageState;
    }

    /// <summary>
    /// The RawPayload is stored as given and may be null.
    /// </summary>
    public EnqueueOptions(Visibility Visibility, RawPayload Payload, DeliveryMode DeliveryMode, string Correlation, OracleQueueDeliveryMode MessageState)
    {
      this._Visibility             = Visibility;
      this._Payload                = Payload;
      this._DeliveryMode           = DeliveryMode;
      this._Correlation            = Correlation;
      this._MessageState           = MessageState;
    }

    /// <summary>
    /// Allows the programmer to determine whether this EnqueueOptions instance has the 
    /// same value as a specified EnqueueOptions instance.
    /// </summary>
    /// <param name="value"> An EnqueueOptions object to test for equality.</param>
    /// <returns> true, if the value of the value parameter is the same as this EnqueueOptions instance; otherwise, false.</returns>
    public override bool Equals(object value)
    {
      if (value is EnqueueOptions) {
        // Compares all five settings. Payload is compared by its ToString text, and two null
        // payloads count as equal.
        return (this.Visibility == ((EnqueueOptions)value).Visibility) & 
               ((this.Payload == null ? null : this.Payload.ToString()) == (((EnqueueOptions)value).Payload == null ? null : ((EnqueueOptions)value).Payload.ToString())) & 
               (this.DeliveryMode == ((EnqueueOptions)value).DeliveryMode) & 
               (this.Correlation == ((EnqueueOptions)value).Correlation) & 
               (this.MessageState == ((EnqueueOptions)value).MessageState)
          ;
      }
      // Null and other types fall back to reference equality and give false.
      return base.Equals(value);
    }

    /// <summary>
    /// Returns the hash code.
    /// </summary>
    public override int GetHashCode()
    {
      // Null Payload and Correlation contribute 0 to the XOR.
      return this.Visibility.GetHashCode() ^ (this.Payload == null ? 0 : this.Payload.GetHashCode()) ^ this.DeliveryMode.GetHashCode() ^ (this.Correlation == null ? 0 : this.Correlation.GetHashCode()) ^ this.MessageState.GetHashCode()
          ;
    }

    public Visibility Visibility
    {
      get
      {
        return this._Visibility;
      }
      
      set
      {
        this._Visibility = value;
      }
    }

    public RawPayload Payload
    {
      get
      {
        return this._Payload;
      }
      
      set
      {
        this._Payload = value;
      }
    }

    public DeliveryMode DeliveryMode
    {
      get
      {
        return this._DeliveryMode;
      }
      
      set
      {
        this._DeliveryMode = value;
      }
    }

    public string Correlation
    {
      get
      {
        return this._Correlation;
      }
      
      set
      {
        this._Correlation = value;
      }
    }

    public OracleQueueDeliveryMode MessageState
    {
      get
      {
        return this._MessageState;
      }
      
      set
      {
        this._MessageState = value;
      }
    }

    /// <summary>
    /// Returns a fixed label rather than any field values.
    /// </summary>
    public override string ToString()
    {
      return "OracleQueueEnqueueOptions";
    }
  }
}
