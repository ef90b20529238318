using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Runtime.InteropServices;
using System.Text;

using Devart.Common;

namespace Devart.Data.Oracle
{
  [ResourceDescription("Queue_Description")]
  [DesignTimeVisible(true)]
  [DesignerSerializer("Devart.Data.Oracle.Design.OracleQueueSerializer, Devart.Data.Oracle.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [ToolboxItem(true)]
  [Designer("Devart.Data.Oracle.Design.OracleQueueDesigner, Devart.Data.Oracle.Design")]
  public class OracleQueue : Component, ISupportInitialize
  {
    private const uint OciHandleEnvironment = 1;
    private const uint OciHandleSubscription = 13;
    private const uint OciDescriptorMessageProperties = 59;
    private const uint OciDescriptorAgent = 60;
    private const uint OciDescriptorNotification = 64;
    private const uint OciAttrPriority = 55;
    private const uint OciAttrDelay = 56;
    private const uint OciAttrExpiration = 57;
    private const uint OciAttrCorrelation = 58;
    private const uint OciAttrAttempts = 59;
    private const uint OciAttrExceptionQueue = 61;
    private const uint OciAttrEnqueueTime = 62;
    private const uint OciAttrMessageState = 63;
    private const uint OciAttrAgentName = 64;
    private const uint OciAttrAgentAddress = 65;
    private const uint OciAttrSenderId = 68;
    private const uint OciAttrOriginalMessageId = 69;
    private const uint OciAttrNotificationMessageId = 71;
    private const uint OciAttrMessageProperties = 72;
    private const uint OciAttrSubscriptionName = 94;
    private const uint OciAttrSubscriptionCallback = 95;
    private const uint OciAttrSubscriptionContext = 96;
    private const uint OciAttrSubscriptionNamespace = 98;
    private const uint OciAttrTransactionNumber = 365;
    private const uint OciAttrSubscriptionPort = 390;
    private const uint OciAttrMessageDeliveryMode = 407;
    private const short OciContinue = -24200;

    public OracleQueue()
    {
    }

    public OracleQueue(string queueName)
    {
      QueueName = queueName;
    }

    public OracleQueue(string queueName, OracleConnection connection)
    {
      QueueName = queueName;
      Connection = connection;
    }

#if OCI
    ~OracleQueue()
    {
      if (asyncEventCollector != null)
      {
        asyncEventCollector.Dispose();
        asyncEventCollector = null;
      }
    }
#endif

    #region Methods

    private void CheckQueueName()
    {
      if (queueName == null || queueName == String.Empty)
        throw new Exception("QueueName property has not been initialized.");
    }

    private void CheckConnection()
    {
      if (Connection == null)
        throw new Exception("Connection property has not been initialized.");
      if (Connection.State != ConnectionState.Open)
        throw ExceptionFactory.ConnectionNotOpenError();
    }

    /// <summary>
    /// Looks up the queue's payload type in the data dictionary and caches it in PayloadTypeName.
    /// It throws if the queue is not found for the resolved owner.
    /// </summary>
    public string ReadPayloadTypeName()
    {
      CheckConnection();
      CheckQueueName();

      string queueOwner, localQueueName;
      IdentifierHelper.SplitQualifiedName(queueName, out queueOwner, out localQueueName, true);
      // The owner defaults to the connected user in upper case. A SYSDBA session is treated as SYS
      // because objects it creates belong to SYS.
      string connUsername = Connection.UserId.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
      if (Connection.Settings.ConnectMode == OracleConnectMode.SysDba)
        connUsername = "SYS";
      if (queueOwner == null)
        queueOwner = connUsername;

      // The owner is bound twice under two names, once for each SELECT, so each placeholder has
      // its own parameter.
      using (OracleCommand cmd = new OracleCommand(
        "SELECT object_type FROM sys.all_queue_tables WHERE OWNER = :owner AND queue_table = " +
        "(select queue_table FROM SYS.ALL_QUEUES WHERE owner = :owner1 AND name = :queue_name)"
        , Connection))
      {
        cmd.Parameters.AddParameter("owner", queueOwner);
        cmd.Parameters.AddParameter("owner1", queueOwner);
        cmd.Parameters.AddParameter("queue_name", localQueueName);
        using (OracleDataReader reader = cmd.ExecuteReader())
        {
          if (reader.Read())
          {
            string objType = reader.IsDBNull(0) ? null : reader.GetString(0);
            // An empty object_type means a RAW queue, and "RAW" is the marker every other method
            // compares against.
            if (objType == null || objType == String.Empty)
              PayloadTypeName = "RAW";
            else
            {
              string payloadOwner, payloadName;
              IdentifierHelper.SplitQualifiedName(objType, out payloadOwner, out payloadName, true);
              if (payloadOwner != null && payloadOwner != String.Empty)
                payloadOwner = IdentifierHelper.QuoteIfNeeded(payloadOwner);
              if (payloadName != null && payloadName != String.Empty)
                payloadName = IdentifierHelper.QuoteIfNeeded(payloadName);
              // The owner prefix is dropped when it equals the connected user, so types in the
              // user's own schema are stored unqualified. For example, "SCOTT.MSG_T" seen by SCOTT
              // becomes "MSG_T".
              if (payloadOwner != null && payloadOwner != String.Empty && payloadOwner != connUsername)
                PayloadTypeName = payloadOwner + "." + payloadName;
              else
                PayloadTypeName = payloadName;
            }
          }
          else
            throw new Exception("Queue " + QueueName + " does not exist.");
        }
      }

      return PayloadTypeName;
    }

    public RawPayload Enqueue(QueueMessage message)
    {
      return Enqueue(message, EnqueueOptions);
    }

    /// <summary>
    /// Null message properties or options on the message fall back to the component defaults. The
    /// payload is chosen in the order object, then XML, then binary, and only the first non-null
    /// one is sent.
    /// </summary>
    public RawPayload Enqueue(QueueMessage message, EnqueueOptions enqueueOptions)
    {
      if (message == null)
        throw new ArgumentNullException("message");
      MessageProperties mp = message.MessageProperties != null ? message.MessageProperties : Properties;
      EnqueueOptions el = enqueueOptions != null ? enqueueOptions : EnqueueOptions;
      if (message.ObjectPayload != null)
        return Enqueue((object)message.ObjectPayload, mp, el);
      else if (message.XmlPayload != null)
        return Enqueue((object)message.XmlPayload, mp, el);
      return Enqueue((object)message.BinaryPayload, mp, el);
    }

    public RawPayload Enqueue(BinaryValue payload)
    {
      return Enqueue((object)payload, Properties, EnqueueOptions);
    }

    public RawPayload Enqueue(BinaryValue payload, MessageProperties messageProperties, EnqueueOptions enqueueOptions)
    {
      return Enqueue((object)payload, messageProperties != null ? messageProperties : Properties, enqueueOptions != null ? enqueueOptions : EnqueueOptions);
    }

    public RawPayload Enqueue(byte[] payload)
    {
      return Enqueue((object)new BinaryValue(payload), Properties, EnqueueOptions);
    }

    public RawPayload Enqueue(byte[] payload, MessageProperties messageProperties, EnqueueOptions enqueueOptions)
    {
      return Enqueue((object)new BinaryValue(payload), messageProperties != null ? messageProperties : Properties, enqueueOptions != null ? enqueueOptions : EnqueueOptions);
    }

    public RawPayload Enqueue(string payload)
    {
      // Strings are converted to bytes with the mapper's default encoding, so the receiver must
      // decode with a matching encoding.
      return Enqueue((object)new BinaryValue(CharsetMapper.GetDefaultEncoding().GetBytes(payload)), Properties, EnqueueOptions);
    }

    public RawPayload Enqueue(string payload, MessageProperties messageProperties, EnqueueOptions enqueueOptions)
    {
      return Enqueue((object)new BinaryValue(CharsetMapper.GetDefaultEncoding().GetBytes(payload)), messageProperties != null ? messageProperties : Properties, enqueueOptions != null ? enqueueOptions : EnqueueOptions);
    }

    internal RawPayload Enqueue(ObjectValue payload)
    {
      return Enqueue((object)payload, Properties, EnqueueOptions);
    }

    internal RawPayload Enqueue(ObjectValue payload, MessageProperties messageProperties, EnqueueOptions enqueueOptions)
    {
      return Enqueue((object)payload, messageProperties != null ? messageProperties : Properties, enqueueOptions != null ? enqueueOptions : EnqueueOptions);
    }

    public RawPayload Enqueue(OracleXml payload)
    {
      return Enqueue((object)payload, Properties, EnqueueOptions);
    }

    public RawPayload Enqueue(OracleXml payload, MessageProperties messageProperties, EnqueueOptions enqueueOptions)
    {
      return Enqueue((object)payload, messageProperties != null ? messageProperties : Properties, enqueueOptions != null ? enqueueOptions : EnqueueOptions);
    }

    /// <summary>
    /// Builds one anonymous PL/SQL block that fills dbms_aq option and property records from bind
    /// variables, calls dbms_aq.enqueue, and returns the new message id. Parts of the block appear
    /// only when the server version or the message properties need them, and the parameters added
    /// below must follow the same conditions, or the block and its binds will not match.
    /// </summary>
    private RawPayload Enqueue(object payload, MessageProperties messageProperties, EnqueueOptions enqueueOptions)
    {
      CheckConnection();
      CheckQueueName();

      if (enqueueOptions == null)
        throw new ArgumentNullException("enqOptions");

      if (payload == null)
        throw new ArgumentNullException("payload");

      if (messageProperties == null)
        throw new ArgumentNullException("messageProperties");

      StringBuilder sb = new StringBuilder();
      sb.Append(
        "DECLARE\n  enqueue_options sys.dbms_aq.enqueue_options_t;\n  message_properties sys.dbms_aq.message_properties_t;\n");

      // The recipient list variable is declared only when there are recipients, because a list
      // that is declared but never filled is not needed.
      if (messageProperties.Recipients != null && messageProperties.Recipients.Count != 0)
        sb.Append("  recipient_list sys.dbms_aq.aq$_recipient_list_t;\n");

      sb.Append(
        "BEGIN\n  enqueue_options.visibility         := :visibility;\n" +
        "  enqueue_options.relative_msgid     := :relative_msgid;\n" +
        "  enqueue_options.sequence_deviation := :sequence_deviation;\n" +
        "  enqueue_options.transformation     := :transformation;\n");
      // Delivery-mode fields exist in dbms_aq only from "10.02", so both the assignment and its
      // bind are added only for those servers.
      if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.02") >= 0)
        sb.Append("  enqueue_options.delivery_mode      := :delivery_mode;\n");

      if (messageProperties.Recipients != null && messageProperties.Recipients.Count != 0)
      {
        for (int i = 0; i < messageProperties.Recipients.Count; i++)
          sb.Append("  recipient_list(" + (i + 1).ToString() + ") := sys.aq$_agent(:recipient_name" + (i + 1).ToString() + ", :recipient_address" + (i + 1).ToString() + ", 0);\n");
      }

      sb.Append(
        "  message_properties.priority        := :priority;\n" +
        "  message_properties.delay           := :delay;\n" +
        "  message_properties.expiration      := :expiration;\n" +
        "  message_properties.correlation     := :correlation;\n" +
        "  message_properties.exception_queue := :exception_queue;\n" +
        "  message_properties.original_msgid  := :original_msgid;\n");
      if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.02") >= 0)
        sb.Append("  message_properties.delivery_mode   := :mes_delivery_mode;\n");
      // A sender is set only when the agent has a non-empty name. The same test guards the
      // matching binds below.
      if (messageProperties.Agent != null && messageProperties.Agent.Name != null && messageProperties.Agent.Name != String.Empty)
        sb.Append("  message_properties.sender_id       := sys.aq$_agent(:sender_id_name, :sender_id_address, 0);\n");
      if (messageProperties.Recipients != null && messageProperties.Recipients.Count != 0)
        sb.Append("  message_properties.recipient_list  := recipient_list;\n");
      sb.Append("  sys.dbms_aq.enqueue(:queue_name, enqueue_options, message_properties, :payload, :msgid);\n END;");

      using (OracleCommand cmd = new OracleCommand(sb.ToString(), Connection))
      {
        cmd.Parameters.AddParameter("visibility", (int)enqueueOptions.Visibility);
        cmd.Parameters.AddParameter("relative_msgid", enqueueOptions.Payload.Value);
        // A zero value is bound as null so the server keeps its default for that option.
        if ((int)enqueueOptions.DeliveryMode == 0)
          cmd.Parameters.AddParameter("sequence_deviation", null);
        else
          cmd.Parameters.AddParameter("sequence_deviation", (int)enqueueOptions.DeliveryMode);
        cmd.Parameters.AddParameter("transformation", enqueueOptions.Correlation);
        if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.02") >= 0)
          cmd.Parameters.AddParameter("delivery_mode", (int)enqueueOptions.MessageState);

        cmd.Parameters.AddParameter("priority", messageProperties.Priority);
        cmd.Parameters.AddParameter("delay", messageProperties.Expiration);
        cmd.Parameters.AddParameter("expiration", messageProperties.RetryCount);
        cmd.Parameters.AddParameter("correlation", messageProperties.Correlation);
        cmd.Parameters.AddParameter("exception_queue", messageProperties.ExceptionQueue);
        cmd.Parameters.AddParameter("original_msgid", messageProperties.Payload.Value);
        if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.02") >= 0)
          cmd.Parameters.AddParameter("mes_delivery_mode", (int)messageProperties.MessageState);
        if (messageProperties.Agent != null && messageProperties.Agent.Name != null && messageProperties.Agent.Name != String.Empty)
        {
          cmd.Parameters.AddParameter("sender_id_name", messageProperties.Agent.Name);
          cmd.Parameters.AddParameter("sender_id_address", messageProperties.Agent.Address);
        }
        if (messageProperties.Recipients != null && messageProperties.Recipients.Count != 0)
        {
          for (int i = 0; i < messageProperties.Recipients.Count; i++)
          {
            cmd.Parameters.AddParameter("recipient_name" + (i + 1).ToString(), messageProperties.Recipients.GetAgent(i).Name);
            cmd.Parameters.AddParameter("recipient_address" + (i + 1).ToString(), messageProperties.Recipients.GetAgent(i).Address);
          }
        }
        cmd.Parameters.AddParameter("queue_name", queueName);
        cmd.Parameters.AddParameter("payload", payload);

        // The message id comes back as RAW(16), so the output buffer is sized 16 bytes.
        OracleParameter oraclePara = new OracleParameter("msgid", OracleDbType.Raw);
        oraclePara.Size = 16;
        oraclePara.Direction = ParameterDirection.Output;
        cmd.Parameters.AddParameter(oraclePara);

        cmd.ExecuteNonQuery();

        return new RawPayload(cmd.Parameters["msgid"].Value as byte[]);
      }
    }

    public QueueMessage Dequeue()
    {
      return Dequeue(DequeueOptions);
    }

    /// <summary>
    /// Dequeues one message. If the payload type is not yet known it is looked up first, because
    /// the type decides how the payload output parameter is declared and read back.
    /// </summary>
    public QueueMessage Dequeue(DequeueOptions dequeueOptions)
    {
      CheckConnection();
      CheckQueueName();

      if (dequeueOptions == null)
        throw new ArgumentNullException("deqOptions");

      if (payloadTypeName == null || payloadTypeName == String.Empty)
        ReadPayloadTypeName();

      StringBuilder sb = new StringBuilder();
      sb.Append(
        "DECLARE\n  dequeue_options sys.dbms_aq.dequeue_options_t;\n" +
        "  message_properties sys.dbms_aq.message_properties_t;\nBEGIN\n" +
        "  dequeue_options.consumer_name      := :consumer_name;\n" +
        "  dequeue_options.dequeue_mode       := :dequeue_mode;\n" +
        "  dequeue_options.navigation         := :navigation;\n" +
        "  dequeue_options.visibility         := :visibility;\n" +
        "  dequeue_options.wait               := :wait;\n" +
        "  dequeue_options.msgid              := :opt_msgid;\n" +
        "  dequeue_options.correlation        := :correlation;\n" +
        "  dequeue_options.deq_condition      := :deq_condition;\n" +
        "  dequeue_options.transformation     := :transformation;\n");
      if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.02") >= 0)
        sb.Append("  dequeue_options.delivery_mode      := :delivery_mode;\n");
      sb.Append(
        "  sys.dbms_aq.dequeue(:queue_name, dequeue_options, message_properties, :payload, :msgid);\n" +
        "  :priority          := message_properties.priority;\n" +
        "  :delay             := message_properties.delay;\n" +
        "  :expiration        := message_properties.expiration;\n" +
        "  :correlation1      := message_properties.correlation;\n" +
        "  :attempts          := message_properties.attempts;\n" +
        "  :exception_queue   := message_properties.exception_queue;\n" +
        "  :enqueue_time      := message_properties.enqueue_time;\n" +
        "  :state             := message_properties.state;\n" +
        "  :sender_id_name    := message_properties.sender_id.name;\n" +
        "  :sender_id_address := message_properties.sender_id.address;\n" +
        "  :original_msgid    := message_properties.original_msgid;\n");
      // transaction_group is read only from "10.00", and the delivery mode only from "10.02". The
      // output parameters and the result reads below use the same two thresholds.
      if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.00") >= 0)
        sb.Append("  :transaction_group := message_properties.transaction_group;\n");
      if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.02") >= 0)
        sb.Append("  :mes_delivery_mode := message_properties.delivery_mode;\n");
      sb.Append(" END;");

      using (OracleCommand cmd = new OracleCommand(sb.ToString(), Connection))
      {
        cmd.Parameters.AddParameter("consumer_name", dequeueOptions.ConsumerName);
        cmd.Parameters.AddParameter("dequeue_mode", (int)dequeueOptions.DequeueMode);
        cmd.Parameters.AddParameter("navigation", (int)dequeueOptions.Navigation);
        cmd.Parameters.AddParameter("visibility", (int)dequeueOptions.Visibility);
        cmd.Parameters.AddParameter("wait", dequeueOptions.Wait);
        cmd.Parameters.AddParameter("opt_msgid", dequeueOptions.Payload.Value);
        cmd.Parameters.AddParameter("correlation", dequeueOptions.MsgId);
        cmd.Parameters.AddParameter("deq_condition", dequeueOptions.CorrelationId);
        cmd.Parameters.AddParameter("transformation", dequeueOptions.Transformation);
        if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.02") >= 0)
          cmd.Parameters.AddParameter("delivery_mode", (int)dequeueOptions.MessageState);
        cmd.Parameters.AddParameter("queue_name", queueName);

        OracleParameter oraclePara = new OracleParameter();
        oraclePara.ParameterName = "payload";
        // RAW payloads get a 32767-byte buffer, the largest RAW a PL/SQL block allows. XMLTYPE is
        // matched both bare and SYS-qualified, and any other name is bound as a user-defined
        // object type.
        if (PayloadTypeName == "RAW")
        {
          oraclePara.OracleDbType = OracleDbType.Raw;
          oraclePara.Size = 32767;
        }
        else if (PayloadTypeName == "XMLTYPE" || PayloadTypeName == "SYS.XMLTYPE")
          oraclePara.OracleDbType = OracleDbType.Xml;
        else
        {
          oraclePara.OracleDbType = OracleDbType.Object;
          oraclePara.ObjectTypeName = PayloadTypeName;
        }
        oraclePara.Direction = ParameterDirection.Output;
        cmd.Parameters.AddParameter(oraclePara);
        oraclePara = new OracleParameter("msgid", OracleDbType.Raw);
        oraclePara.Size = 16;
        oraclePara.Direction = ParameterDirection.Output;
        cmd.Parameters.AddParameter(oraclePara);

        oraclePara = new OracleParameter("priority", OracleDbType.Integer);
        oraclePara.Direction = ParameterDirection.Output;
        cmd.Parameters.AddParameter(oraclePara);
        oraclePara = new OracleParameter("delay", OracleDbType.Integer);
        oraclePara.Direction = ParameterDirection.Output;
        cmd.Parameters.AddParameter(oraclePara);
        oraclePara = new OracleParameter("expiration", OracleDbType.Integer);
        oraclePara.Direction = ParameterDirection.Output;
        cmd.Parameters.AddParameter(oraclePara);
        // Output strings need explicit sizes: 128 for correlation, 62 for the exception queue name
        // and 30 for the transaction group.
        oraclePara = new OracleParameter("correlation1", OracleDbType.VarChar);
        oraclePara.Size = 128;
        oraclePara.Direction = ParameterDirection.Output;
        cmd.Parameters.AddParameter(oraclePara);
        oraclePara = new OracleParameter("attempts", OracleDbType.Integer);
        oraclePara.Direction = ParameterDirection.Output;
        cmd.Parameters.AddParameter(oraclePara);
        oraclePara = new OracleParameter("exception_queue", OracleDbType.VarChar);
        oraclePara.Direction = ParameterDirection.Output;
        oraclePara.Size = 62;
        cmd.Parameters.AddParameter(oraclePara);
        oraclePara = new OracleParameter("enqueue_time", OracleDbType.Date);
        oraclePara.Direction = ParameterDirection.Output;
        cmd.Parameters.AddParameter(oraclePara);
        oraclePara = new OracleParameter("state", OracleDbType.Integer);
        oraclePara.Direction = ParameterDirection.Output;
        cmd.Parameters.AddParameter(oraclePara);
        oraclePara = new OracleParameter("original_msgid", OracleDbType.Raw);
        oraclePara.Direction = ParameterDirection.Output;
        oraclePara.Size = 16;
        cmd.Parameters.AddParameter(oraclePara);
        if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.00") >= 0)
        {
          oraclePara = new OracleParameter("transaction_group", OracleDbType.VarChar);
          oraclePara.Size = 30;
          oraclePara.Direction = ParameterDirection.Output;
          cmd.Parameters.AddParameter(oraclePara);
        }
        if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.02") >= 0)
        {
          oraclePara = new OracleParameter("mes_delivery_mode", OracleDbType.Integer);
          oraclePara.Direction = ParameterDirection.Output;
          cmd.Parameters.AddParameter(oraclePara);
        }
        oraclePara = new OracleParameter("sender_id_name", OracleDbType.VarChar);
        oraclePara.Direction = ParameterDirection.Output;
        cmd.Parameters.AddParameter(oraclePara);
        oraclePara = new OracleParameter("sender_id_address", OracleDbType.VarChar);
        oraclePara.Direction = ParameterDirection.Output;
        cmd.Parameters.AddParameter(oraclePara);

        cmd.ExecuteNonQuery();

        QueueMessage deqMessage = new QueueMessage();
        deqMessage.MessageId = new RawPayload(cmd.Parameters["msgid"].Value as byte[]);
        OracleParameter payloadParam = cmd.Parameters["payload"];
        if (PayloadTypeName == "RAW")
          deqMessage.BinaryPayload = new BinaryValue(payloadParam.Value as byte[]);
        else if (PayloadTypeName == "XMLTYPE" || PayloadTypeName == "SYS.XMLTYPE")
          deqMessage.XmlPayload = payloadParam.OracleValue as OracleXml;
        else
          deqMessage.ObjectPayload = payloadParam.Value as ObjectValue;

        // These direct casts assume the server returned non-null values. A null property would
        // make the unboxing cast throw.
        deqMessage.MessageProperties.Priority = (int)cmd.Parameters["priority"].Value;
        deqMessage.MessageProperties.Expiration = (int)cmd.Parameters["delay"].Value;
        deqMessage.MessageProperties.RetryCount = (int)cmd.Parameters["expiration"].Value;
        deqMessage.MessageProperties.Correlation = cmd.Parameters["correlation1"].Value as String;
        deqMessage.MessageProperties.Attempts = (int)cmd.Parameters["attempts"].Value;
        deqMessage.MessageProperties.ExceptionQueue = cmd.Parameters["exception_queue"].Value as String;
        deqMessage.MessageProperties.EnqueueTime = (DateTime)cmd.Parameters["enqueue_time"].Value;
        deqMessage.MessageProperties.Signature = (MessageSignature)cmd.Parameters["state"].Value;
        deqMessage.MessageProperties.Payload = new RawPayload(cmd.Parameters["original_msgid"].Value as byte[]);
        if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.00") >= 0)
          deqMessage.MessageProperties.OriginalMessageId = cmd.Parameters["transaction_group"].Value as string;
        if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.02") >= 0)
          deqMessage.MessageProperties.MessageState = (OracleQueueDeliveryMode)cmd.Parameters["mes_delivery_mode"].Value;
        string senderName = cmd.Parameters["sender_id_name"].Value as string;
        // A sender agent is attached only when a sender name came back, so messages without a
        // sender keep the default Agent.
        if (senderName != null && senderName != String.Empty)
        {
          deqMessage.MessageProperties.Agent = new OracleQueueAgent(senderName);
          deqMessage.MessageProperties.Agent.Address = cmd.Parameters["sender_id_address"].Value as string;
        }

        return deqMessage;
      }
    }

    public RawPayload[] Enqueue(BinaryValue[] payloads)
    {
      if (payloads == null)
        throw new ArgumentNullException("payloads");

      // Every message in the batch shares the single Properties instance, so a change to it
      // affects all of them.
      MessageProperties[] mp = new MessageProperties[payloads.Length];
      for (int i = 0; i < payloads.Length; i++)
        mp[i] = Properties;

      object[] p = new object[payloads.Length];
      for (int i = 0; i < payloads.Length; i++)
        p[i] = payloads[i];
      return EnqueueArray(p, mp, EnqueueOptions);
    }

    public RawPayload[] Enqueue(BinaryValue[] payloads, MessageProperties[] messageProperties, EnqueueOptions enqueueOptions)
    {
      if (payloads == null)
        throw new ArgumentNullException("payloads");
      if (messageProperties == null)
      {
        messageProperties = new MessageProperties[payloads.Length];
        for (int i = 0; i < payloads.Length; i++)
          messageProperties[i] = Properties;
      }

      object[] p = new object[payloads.Length];
      for (int i = 0; i < payloads.Length; i++)
        p[i] = payloads[i];
      return EnqueueArray(p, messageProperties, enqueueOptions != null ? enqueueOptions : EnqueueOptions);
    }

    public RawPayload[] Enqueue(string[] payloads)
    {
      if (payloads == null)
        throw new ArgumentNullException("payloads");

      MessageProperties[] mp = new MessageProperties[payloads.Length];
      for (int i = 0; i < payloads.Length; i++)
        mp[i] = Properties;

      object[] p = new object[payloads.Length];
      for (int i = 0; i < payloads.Length; i++)
        p[i] = new BinaryValue(CharsetMapper.GetDefaultEncoding().GetBytes(payloads[i]));
      return EnqueueArray(p, mp, EnqueueOptions);
    }

    public RawPayload[] Enqueue(string[] payloads, MessageProperties[] messageProperties, EnqueueOptions enqueueOptions)
    {
      if (payloads == null)
        throw new ArgumentNullException("payloads");

      if (messageProperties == null)
      {
        messageProperties = new MessageProperties[payloads.Length];
        for (int i = 0; i < payloads.Length; i++)
          messageProperties[i] = Properties;
      }

      object[] p = new object[payloads.Length];
      for (int i = 0; i < payloads.Length; i++)
        p[i] = new BinaryValue(CharsetMapper.GetDefaultEncoding().GetBytes(payloads[i]));
      return EnqueueArray(p, messageProperties, enqueueOptions != null ? enqueueOptions : EnqueueOptions);
    }

    internal RawPayload[] Enqueue(ObjectValue[] payloads)
    {
      if (payloads == null)
        throw new ArgumentNullException("payloads");

      MessageProperties[] mp = new MessageProperties[payloads.Length];
      for (int i = 0; i < payloads.Length; i++)
        mp[i] = Properties;

      return EnqueueArray(payloads, mp, EnqueueOptions);
    }

    internal RawPayload[] Enqueue(ObjectValue[] payloads, MessageProperties[] messageProperties, EnqueueOptions enqueueOptions)
    {
      if (payloads == null)
        throw new ArgumentNullException("payloads");

      if (messageProperties == null)
      {
        messageProperties = new MessageProperties[payloads.Length];
        for (int i = 0; i < payloads.Length; i++)
          messageProperties[i] = Properties;
      }

      return EnqueueArray(payloads, messageProperties, enqueueOptions != null ? enqueueOptions : EnqueueOptions);
    }

    /// <summary>
    /// Array enqueue through dbms_aq.enqueue_array. It needs a collection type whose elements are
    /// the payload type. RAW payloads, and servers before "10.00", use BatchEnqueue instead, which
    /// loops over single enqueues inside one block.
    /// </summary>
    private RawPayload[] EnqueueArray(object[] payloads, MessageProperties[] messageProperties, EnqueueOptions enqueueOptions)
    {
      CheckConnection();
      CheckQueueName();

      if (enqueueOptions == null)
        throw new ArgumentNullException("enqOptions");

      if (payloads == null)
        throw new ArgumentNullException("payloads");

      if (messageProperties == null)
        throw new ArgumentNullException("messageProperties");

      // An empty batch returns an empty array without a round trip. The length check comes after
      // this, so an empty payload array paired with a non-empty property array does not throw.
      if (payloads.Length == 0)
        return new RawPayload[0];

      if (payloads.Length != messageProperties.Length)
        throw new InvalidOperationException("Array dimensions mismatch.");

      if (payloadTypeName == null || payloadTypeName == String.Empty)
        ReadPayloadTypeName();

      if (payloadTypeName == "RAW" || NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.00") < 0)
        return BatchEnqueue(payloads, messageProperties, enqueueOptions);

      // The collection type is looked up once and cached. If none exists, the method throws before
      // building any SQL.
      if (payloadArrTypeName == null || payloadArrTypeName == String.Empty)
        PayloadArrayTypeName = FindPayloadArrayType();

      if (payloadArrTypeName == null || payloadArrTypeName == String.Empty)
      {
        string mes = "Collection type for payload data type ";
        if (payloadTypeName == "RAW")
          mes += "RAW(32767) does not exist.";
        else
          mes += payloadTypeName + " does not exist.";
        throw new Exception(mes);
      }

      StringBuilder sb = new StringBuilder();
      sb.Append("DECLARE\n" +
        "  enqueue_options sys.dbms_aq.enqueue_options_t;\n" +
        "  message_properties sys.dbms_aq.message_properties_array_t;\n" +
        "  pt sys.dbms_aq.message_properties_t;\n" +
        "    payloads " + payloadArrTypeName + "  := " + payloadArrTypeName + "();\n" +
        "    msgid sys.dbms_aq.msgid_array_t;\n");
      // Each message with recipients gets its own list variable, suffixed with its 1-based index,
      // so lists are not shared between messages.
      for (int i = 0; i < messageProperties.Length; i++)
      {
        if (messageProperties[i].Recipients != null && messageProperties[i].Recipients.Count != 0)
          sb.Append("  recipient_list" + (i + 1).ToString() + " sys.dbms_aq.aq$_recipient_list_t;\n");
      }
      sb.Append("BEGIN\n  payloads.Extend(" + payloads.Length.ToString() + ");\n" +
        "  message_properties := sys.dbms_aq.message_properties_array_t();\n" +
        "  message_properties.Extend(" + payloads.Length.ToString() + ");\n" +
        "  enqueue_options.visibility         := :visibility;\n" +
        "  enqueue_options.relative_msgid     := :relative_msgid;\n" +
        "  enqueue_options.sequence_deviation := :sequence_deviation;\n" +
        "  enqueue_options.transformation     := :transformation;\n");
      if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.02") >= 0)
        sb.Append("  enqueue_options.delivery_mode      := :delivery_mode;\n");

      for (int i = 0; i < payloads.Length; i++)
        sb.Append("  payloads(" + (i + 1).ToString() + ")      := :payload" + (i + 1).ToString() + ";\n");
      for (int i = 0; i < messageProperties.Length; i++)
      {
        if (messageProperties[i].Recipients != null && messageProperties[i].Recipients.Count != 0)
        {
          for (int j = 0; j < messageProperties[i].Recipients.Count; j++)
            sb.Append("  recipient_list" + (i + 1).ToString() + "(" + (j + 1).ToString() + ") := sys.aq$_agent(:recipient_name" + (i + 1).ToString() + (j + 1).ToString() + ", :recipient_address" + (i + 1).ToString() + (j + 1).ToString() + ", 0);\n");
        }
        // Each element is first reset from the empty record pt so that no fields are left over in
        // it before the bound fields are assigned.
        sb.Append("  message_properties(" + (i + 1).ToString() + ")          := pt;\n" +
          "  message_properties(" + (i + 1).ToString() + ").priority        := :priority" + (i + 1).ToString() + ";\n" +
          "  message_properties(" + (i + 1).ToString() + ").delay           := :delay" + (i + 1).ToString() + ";\n" +
          "  message_properties(" + (i + 1).ToString() + ").expiration      := :expiration" + (i + 1).ToString() + ";\n" +
          "  message_properties(" + (i + 1).ToString() + ").correlation     := :correlation" + (i + 1).ToString() + ";\n" +
          "  message_properties(" + (i + 1).ToString() + ").exception_queue := :exception_queue" + (i + 1).ToString() + ";\n" +
          "  message_properties(" + (i + 1).ToString() + ").original_msgid  := :original_msgid" + (i + 1).ToString() + ";\n");
        if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.02") >= 0)
          sb.Append("  message_properties(" + (i + 1).ToString() + ").delivery_mode   := :mes_delivery_mode" + (i + 1).ToString() + ";\n");
        if (messageProperties[i].Agent != null && messageProperties[i].Agent.Name != null && messageProperties[i].Agent.Name != String.Empty)
          sb.Append("  message_properties(" + (i + 1).ToString() + ").sender_id       := sys.aq$_agent(:sender_id_name" + (i + 1).ToString() + " , :sender_id_address" + (i + 1).ToString() + ", 0);\n");
        if (messageProperties[i].Recipients != null && messageProperties[i].Recipients.Count != 0)
          sb.Append("  message_properties(" + (i + 1).ToString() + ").recipient_list  := recipient_list" + (i + 1).ToString() + ";");
      }
      sb.Append(":res := sys.dbms_aq.enqueue_array(:queue_name, enqueue_options, " + payloads.Length.ToString() + ", message_properties, payloads, msgid);\n");
      // Message ids are copied one by one into the array-bound :msgid output, which has
      // ArrayLength set to the batch size.
      sb.Append("FOR i IN 1..msgid.count LOOP\n :msgid(i) := msgid(i);\n END LOOP;\n END;");

      using (OracleCommand cmd = new OracleCommand(sb.ToString(), Connection))
      {
        cmd.Parameters.AddParameter("visibility", (int)enqueueOptions.Visibility);
        cmd.Parameters.AddParameter("relative_msgid", enqueueOptions.Payload.Value);
        if ((int)enqueueOptions.DeliveryMode == 0)
          cmd.Parameters.AddParameter("sequence_deviation", null);
        else
          cmd.Parameters.AddParameter("sequence_deviation", (int)enqueueOptions.DeliveryMode);
        cmd.Parameters.AddParameter("transformation", enqueueOptions.Correlation);
        if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.02") >= 0)
          cmd.Parameters.AddParameter("delivery_mode", (int)enqueueOptions.MessageState);

        for (int i = 0; i < messageProperties.Length; i++)
        {
          cmd.Parameters.AddParameter("priority" + (i + 1).ToString(), messageProperties[i].Priority);
          cmd.Parameters.AddParameter("delay" + (i + 1).ToString(), messageProperties[i].Expiration);
          cmd.Parameters.AddParameter("expiration" + (i + 1).ToString(), messageProperties[i].RetryCount);
          cmd.Parameters.AddParameter("correlation" + (i + 1).ToString(), messageProperties[i].Correlation);
          cmd.Parameters.AddParameter("exception_queue" + (i + 1).ToString(), messageProperties[i].ExceptionQueue);
          cmd.Parameters.AddParameter("original_msgid" + (i + 1).ToString(), messageProperties[i].Payload.Value);
          if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.02") >= 0)
            cmd.Parameters.AddParameter("mes_delivery_mode" + (i + 1).ToString(), (int)messageProperties[i].MessageState);
          if (messageProperties[i].Agent != null && messageProperties[i].Agent.Name != null && messageProperties[i].Agent.Name != String.Empty)
          {
            cmd.Parameters.AddParameter("sender_id_name" + (i + 1).ToString(), messageProperties[i].Agent.Name);
            cmd.Parameters.AddParameter("sender_id_address" + (i + 1).ToString(), messageProperties[i].Agent.Address);
          }
          if (messageProperties[i].Recipients != null && messageProperties[i].Recipients.Count != 0)
          {
            for (int j = 0; j < messageProperties[i].Recipients.Count; j++)
            {
              cmd.Parameters.AddParameter("recipient_name" + (i + 1).ToString() + (j + 1).ToString(), messageProperties[i].Recipients.GetAgent(j).Name);
              cmd.Parameters.AddParameter("recipient_address" + (i + 1).ToString() + (j + 1).ToString(), messageProperties[i].Recipients.GetAgent(j).Address);
            }
          }
        }

        cmd.Parameters.AddParameter("queue_name", queueName);

        for (int i = 0; i < payloads.Length; i++)
          cmd.Parameters.AddParameter("payload" + (i + 1).ToString(), payloads[i]);

        OracleParameter oraclePara = new OracleParameter("msgid", OracleDbType.Raw);
        oraclePara.ArrayLength = payloads.Length;
        oraclePara.Size = 16;
        oraclePara.Direction = ParameterDirection.Output;
        cmd.Parameters.AddParameter(oraclePara);

        oraclePara = new OracleParameter("res", OracleDbType.Integer);
        oraclePara.Direction = ParameterDirection.Output;
        cmd.Parameters.AddParameter(oraclePara);

        cmd.ExecuteNonQuery();

        // The server must report exactly as many enqueued messages as were sent; any other count
        // throws.
        if ((int)cmd.Parameters["res"].Value != payloads.Length)
          throw new Exception("Queried " + cmd.Parameters["res"].Value.ToString() + " messages instead of " + payloads.Length);

        byte[][] ids = cmd.Parameters["msgid"].Value as byte[][];
        RawPayload[] retVal = new RawPayload[0];
        if (ids != null)
        {
          retVal = new RawPayload[ids.Length];
          for (int i = 0; i < ids.Length; i++)
            retVal[i] = new RawPayload(ids[i]);
        }
        return retVal;
      }
    }

    /// <summary>
    /// A fallback for RAW payloads and older servers. Each message is enqueued by its own
    /// dbms_aq.enqueue call inside a single block, so the whole batch takes one round trip.
    /// </summary>
    private RawPayload[] BatchEnqueue(object[] payloads, MessageProperties[] messageProperties, EnqueueOptions enqueueOptions)
    {
      StringBuilder sb = new StringBuilder();

      sb.Append("DECLARE\n" +
        "  enqueue_options sys.dbms_aq.enqueue_options_t;\n" +
        "  msgid RAW(16);\n" +
        "  recipient_list sys.dbms_aq.aq$_recipient_list_t;\n" +
        "  mess_prop sys.dbms_aq.message_properties_t;\n" +
        "  pt sys.dbms_aq.message_properties_t;\n");

      sb.Append("BEGIN\n" +
        "  enqueue_options.visibility         := :visibility;\n" +
        "  enqueue_options.relative_msgid     := :relative_msgid;\n" +
        "  enqueue_options.sequence_deviation := :sequence_deviation;\n" +
        "  enqueue_options.transformation     := :transformation;\n");
      if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.02") >= 0)
        sb.Append("  enqueue_options.delivery_mode      := :delivery_mode;\n");
      for (int i = 0; i < messageProperties.Length; i++)
      {
        if (messageProperties[i].Recipients != null && messageProperties[i].Recipients.Count != 0)
        {
          sb.Append("  recipient_list.DELETE;\n");
          for (int j = 0; j < messageProperties[i].Recipients.Count; j++)
            sb.Append("  recipient_list(" + (j + 1).ToString() + ") := sys.aq$_agent(:recipient_name" + (i + 1).ToString() + (j + 1).ToString() + ", :recipient_address" + (i + 1).ToString() + (j + 1).ToString() + ", 0);\n");
        }
        sb.Append(
          "  mess_prop := pt;\n" +
          "  mess_prop.priority        := :priority" + (i + 1).ToString() + ";\n" +
          "  mess_prop.delay           := :delay" + (i + 1).ToString() + ";\n" +
          "  mess_prop.expiration      := :expiration" + (i + 1).ToString() + ";\n" +
          "  mess_prop.correlation     := :correlation" + (i + 1).ToString() + ";\n" +
          "  mess_prop.exception_queue := :exception_queue" + (i + 1).ToString() + ";\n" +
          "  mess_prop.original_msgid  := :original_msgid" + (i + 1).ToString() + ";\n");
        if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.02") >= 0)
          sb.Append("  mess_prop.delivery_mode   := :mes_delivery_mode" + (i + 1).ToString() + ";\n");
        if (messageProperties[i].Agent != null && messageProperties[i].Agent.Name != null && messageProperties[i].Agent.Name != String.Empty)
          sb.Append("  mess_prop.sender_id       := sys.aq$_agent(:sender_id_name" + (i + 1).ToString() + " , :sender_id_address" + (i + 1).ToString() + ", 0);\n");
        if (messageProperties[i].Recipients != null && messageProperties[i].Recipients.Count != 0)
          sb.Append("  mess_prop.recipient_list  := recipient_list;\n");
        sb.Append("sys.dbms_aq.enqueue(:queue_name, enqueue_options, mess_prop, :payload" + (i + 1).ToString() + ", msgid);\n");
        // Each returned id is written into its own 1-based slot of the array-bound :msgid output.
        sb.Append(":msgid(" + (i + 1).ToString() + ") := msgid;\n");
      }
      sb.Append("END;");

      using (OracleCommand cmd = new OracleCommand(sb.ToString(), Connection))
      {
        cmd.Parameters.AddParameter("visibility", (int)enqueueOptions.Visibility);
        cmd.Parameters.AddParameter("relative_msgid", enqueueOptions.Payload.Value);
        if ((int)enqueueOptions.DeliveryMode == 0)
          cmd.Parameters.AddParameter("sequence_deviation", null);
        else
          cmd.Parameters.AddParameter("sequence_deviation", (int)enqueueOptions.DeliveryMode);
        cmd.Parameters.AddParameter("transformation", enqueueOptions.Correlation);
        if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.02") >= 0)
          cmd.Parameters.AddParameter("delivery_mode", (int)enqueueOptions.MessageState);

        for (int i = 0; i < messageProperties.Length; i++)
        {
          cmd.Parameters.AddParameter("priority" + (i + 1).ToString(), messageProperties[i].Priority);
          cmd.Parameters.AddParameter("delay" + (i + 1).ToString(), messageProperties[i].Expiration);
          cmd.Parameters.AddParameter("expiration" + (i + 1).ToString(), messageProperties[i].RetryCount);
          cmd.Parameters.AddParameter("correlation" + (i + 1).ToString(), messageProperties[i].Correlation);
          cmd.Parameters.AddParameter("exception_queue" + (i + 1).ToString(), messageProperties[i].ExceptionQueue);
          cmd.Parameters.AddParameter("original_msgid" + (i + 1).ToString(), messageProperties[i].Payload.Value);
          if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.02") >= 0)
            cmd.Parameters.AddParameter("mes_delivery_mode" + (i + 1).ToString(), (int)messageProperties[i].MessageState);
          if (messageProperties[i].Agent != null && messageProperties[i].Agent.Name != null && messageProperties[i].Agent.Name != String.Empty)
          {
            cmd.Parameters.AddParameter("sender_id_name" + (i + 1).ToString(), messageProperties[i].Agent.Name);
            cmd.Parameters.AddParameter("sender_id_address" + (i + 1).ToString(), messageProperties[i].Agent.Address);
          }
          if (messageProperties[i].Recipients != null && messageProperties[i].Recipients.Count != 0)
          {
            for (int j = 0; j < messageProperties[i].Recipients.Count; j++)
            {
              cmd.Parameters.AddParameter("recipient_name" + (i + 1).ToString() + (j + 1).ToString(), messageProperties[i].Recipients.GetAgent(j).Name);
              cmd.Parameters.AddParameter("recipient_address" + (i + 1).ToString() + (j + 1).ToString(), messageProperties[i].Recipients.GetAgent(j).Address);
            }
          }
        }

        cmd.Parameters.AddParameter("queue_name", queueName);

        for (int i = 0; i < payloads.Length; i++)
          cmd.Parameters.AddParameter("payload" + (i + 1).ToString(), payloads[i]);

        OracleParameter oraclePara = new OracleParameter("msgid", OracleDbType.Raw);
        oraclePara.ArrayLength = payloads.Length;
        oraclePara.Size = 16;
        oraclePara.Direction = ParameterDirection.Output;
        cmd.Parameters.AddParameter(oraclePara);

        cmd.ExecuteNonQuery();

        byte[][] ids = cmd.Parameters["msgid"].Value as byte[][];
        RawPayload[] retVal = new RawPayload[0];
        if (ids != null)
        {
          retVal = new RawPayload[ids.Length];
          for (int i = 0; i < ids.Length; i++)
            retVal[i] = new RawPayload(ids[i]);
        }
        return retVal;
      }
    }

    /// <summary>
    /// Finds a collection type whose elements are the payload type. A type owned by the connected
    /// user wins and is returned unqualified. Otherwise the first row found is returned qualified
    /// by its owner. The result is null when none exists.
    /// </summary>
    public string FindPayloadArrayType()
    {
      CheckConnection();
      CheckQueueName();

      string retVal = null;
      using (OracleCommand command = new OracleCommand())
      {
        command.Connection = Connection;
        if (payloadTypeName == null || payloadTypeName == String.Empty)
          throw new Exception("PayloadTypeName property has not been initialized.");
        string payloadOwner, payloadName;
        IdentifierHelper.SplitQualifiedName(payloadTypeName, out payloadOwner, out payloadName, true);
        if (payloadOwner == null)
          payloadOwner = Connection.UserId.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
        command.CommandText = "SELECT type_name, owner FROM ALL_COLL_TYPES WHERE ELEM_TYPE_NAME = :elem_type_name";
        command.Parameters.AddParameter("elem_type_name", payloadName);
        // For RAW the match is on element length 32767 instead of owner, because RAW has no owning
        // schema.
        if (PayloadTypeName == "RAW")
          command.CommandText += " AND LENGTH = 32767";
        else
        {
          command.CommandText += " AND ELEM_TYPE_OWNER = :elem_type_owner";
          command.Parameters.AddParameter("elem_type_owner", payloadOwner);
        }
        using (OracleDataReader reader = command.ExecuteReader())
        {
          while (reader.Read())
          {
            if (retVal == null)
              retVal = IdentifierHelper.QuoteIfNeeded(reader.GetString(1)) + "." + IdentifierHelper.QuoteIfNeeded(reader.GetString(0));
            // The owner is compared both as given and in upper case, because the username may be
            // stored in a different case than the dictionary.
            if (reader.GetString(1) == Connection.UserId ||
                reader.GetString(1) == Connection.UserId.ToUpper(System.Globalization.CultureInfo.InvariantCulture))
            {
              retVal = IdentifierHelper.QuoteIfNeeded(reader.GetString(0));
              break;
            }
          }
        }
      }
      return retVal;
    }

    public QueueMessage[] Dequeue(int count)
    {
      return Dequeue(count, DequeueOptions);
    }

    /// <summary>
    /// Array dequeue through dbms_aq.dequeue_array for up to count messages. RAW payloads and
    /// servers before "10.00" use BatchDequeue instead. A count of 0 returns an empty array without
    /// a round trip.
    /// </summary>
    public QueueMessage[] Dequeue(int count, DequeueOptions dequeueOptions)
    {
      CheckConnection();
      CheckQueueName();

      if (dequeueOptions == null)
        throw new ArgumentNullException("deqOptions");

      if (count == 0)
        return new QueueMessage[0];

      if (payloadTypeName == null || payloadTypeName == String.Empty)
        ReadPayloadTypeName();

      if (payloadTypeName == "RAW" || NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.00") < 0)
        return BatchDequeue(count, dequeueOptions);

      if (payloadArrTypeName == null || payloadArrTypeName == String.Empty)
        PayloadArrayTypeName = FindPayloadArrayType();

      if (payloadArrTypeName == null || payloadArrTypeName == String.Empty)
      {
        string mes = "Collection type for payload data type ";
        if (payloadTypeName == "RAW")
          mes += "RAW(32767) does not exist.";
        else
          mes += payloadTypeName + " does not exist.";
        throw new Exception(mes);
      }

      StringBuilder sb = new StringBuilder();
      sb.Append("DECLARE\n" +
        "  dequeue_options sys.dbms_aq.dequeue_options_t;\n" +
        "  message_properties sys.dbms_aq.message_properties_array_t;\n" +
        "  mess_prop sys.dbms_aq.message_properties_t;\n" +
        "    payloads " + payloadArrTypeName + ";\n" +
        "    msgid sys.dbms_aq.msgid_array_t;\n" +
        "    cnt integer;\n");
      sb.Append("BEGIN\n" +
        "  dequeue_options.consumer_name      := :consumer_name;\n" +
        "  dequeue_options.dequeue_mode       := :dequeue_mode;\n" +
        "  dequeue_options.navigation         := :navigation;\n" +
        "  dequeue_options.visibility         := :visibility;\n" +
        "  dequeue_options.wait               := :wait;\n" +
        "  dequeue_options.msgid              := :opt_msgid;\n" +
        "  dequeue_options.correlation        := :correlation;\n" +
        "  dequeue_options.deq_condition      := :deq_condition;\n" +
        "  dequeue_options.transformation     := :transformation;\n");
      if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.02") >= 0)
        sb.Append("  dequeue_options.delivery_mode      := :delivery_mode;\n");
      for (int i = 0; i < count; i++)
      {
        // Every output bind is first assigned a value, so slots beyond the number of messages
        // actually dequeued still carry a defined value.
        sb.Append(
          "  :payload" + (i + 1).ToString() + "           := NULL;\n" +
          "  :msgid(" + (i + 1).ToString() + ")           := NULL;\n" +
          "  :priority" + (i + 1).ToString() + "          := mess_prop.priority;\n" +
          "  :delay" + (i + 1).ToString() + "             := mess_prop.delay;\n" +
          "  :expiration" + (i + 1).ToString() + "        := mess_prop.expiration;\n" +
          "  :correlation" + (i + 1).ToString() + "       := mess_prop.correlation;\n" +
          "  :attempts" + (i + 1).ToString() + "          := mess_prop.attempts;\n" +
          "  :exception_queue" + (i + 1).ToString() + "   := mess_prop.exception_queue;\n" +
          "  :enqueue_time" + (i + 1).ToString() + "      := mess_prop.enqueue_time;\n" +
          "  :state" + (i + 1).ToString() + "             := mess_prop.state;\n" +
          "  :sender_id_name" + (i + 1).ToString() + "    := mess_prop.sender_id.name;\n" +
          "  :sender_id_address" + (i + 1).ToString() + " := mess_prop.sender_id.address;\n" +
          "  :original_msgid" + (i + 1).ToString() + "    := mess_prop.original_msgid;\n");
        if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.00") >= 0)
          sb.Append("  :transaction_group" + (i + 1).ToString() + " := mess_prop.transaction_group;\n");
        if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.02") >= 0)
          sb.Append("  :mes_delivery_mode" + (i + 1).ToString() + " := mess_prop.delivery_mode;\n");
      }
      sb.Append(
        "   :res := sys.dbms_aq.dequeue_array(:queue_name, dequeue_options, " + count.ToString() + ", message_properties, payloads, msgid);\n");
      sb.Append(
        "   cnt := payloads.count;\n");
      // Returns early when nothing was dequeued, before the element copies below run.
      sb.Append(
        "   IF cnt = 0 THEN RETURN; END IF;");
      for (int i = 0; i < count; i++)
      {
        // The IF blocks are nested, and count END IFs are appended after the loop. Element i+1 is
        // copied only when cnt is greater than i, so only the elements actually returned are read.
        sb.Append(
          "   IF cnt > " + i + " THEN\n");
        sb.Append("   :payload" + (i + 1) + " := payloads(" + (i + 1) + "); \n");
      }
      for (int i = 0; i < count; i++)
        sb.Append("  END IF;\n");

      sb.Append(
        "   cnt := message_properties.count;\n");
      for (int i = 0; i < count; i++)
      {
        sb.Append(
          "   IF cnt > " + i + " THEN\n" +
          "  :priority" + (i + 1).ToString() + "          := message_properties(" + (i + 1).ToString() + ").priority;\n" +
          "  :delay" + (i + 1).ToString() + "             := message_properties(" + (i + 1).ToString() + ").delay;\n" +
          "  :expiration" + (i + 1).ToString() + "        := message_properties(" + (i + 1).ToString() + ").expiration;\n" +
          "  :correlation" + (i + 1).ToString() + "       := message_properties(" + (i + 1).ToString() + ").correlation;\n" +
          "  :attempts" + (i + 1).ToString() + "          := message_properties(" + (i + 1).ToString() + ").attempts;\n" +
          "  :exception_queue" + (i + 1).ToString() + "   := message_properties(" + (i + 1).ToString() + ").exception_queue;\n" +
          "  :enqueue_time" + (i + 1).ToString() + "      := message_properties(" + (i + 1).ToString() + ").enqueue_time;\n" +
          "  :state" + (i + 1).ToString() + "             := message_properties(" + (i + 1).ToString() + ").state;\n" +
          "  :sender_id_name" + (i + 1).ToString() + "    := message_properties(" + (i + 1).ToString() + ").sender_id.name;\n" +
          "  :sender_id_address" + (i + 1).ToString() + " := message_properties(" + (i + 1).ToString() + ").sender_id.address;\n" +
          "  :original_msgid" + (i + 1).ToString() + "    := message_properties(" + (i + 1).ToString() + ").original_msgid;\n");
        if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.00") >= 0)
          sb.Append("  :transaction_group" + (i + 1).ToString() + " := message_properties(" + (i + 1).ToString() + ").transaction_group;\n");
        if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.02") >= 0)
          sb.Append("  :mes_delivery_mode" + (i + 1).ToString() + " := message_properties(" + (i + 1).ToString() + ").delivery_mode;\n");
      }
      for (int i = 0; i < count; i++)
        sb.Append("  END IF;\n");
      sb.Append("   FOR i IN 1..msgid.count LOOP\n :msgid(i) := msgid(i);\n END LOOP;\n END;");

      using (OracleCommand cmd = new OracleCommand(sb.ToString(), Connection))
      {
        cmd.Parameters.AddParameter("consumer_name", dequeueOptions.ConsumerName);
        cmd.Parameters.AddParameter("dequeue_mode", (int)dequeueOptions.DequeueMode);
        cmd.Parameters.AddParameter("navigation", (int)dequeueOptions.Navigation);
        cmd.Parameters.AddParameter("visibility", (int)dequeueOptions.Visibility);
        cmd.Parameters.AddParameter("wait", dequeueOptions.Wait);
        cmd.Parameters.AddParameter("opt_msgid", dequeueOptions.Payload.Value);
        cmd.Parameters.AddParameter("correlation", dequeueOptions.MsgId);
        cmd.Parameters.AddParameter("deq_condition", dequeueOptions.CorrelationId);
        cmd.Parameters.AddParameter("transformation", dequeueOptions.Transformation);
        if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.02") >= 0)
          cmd.Parameters.AddParameter("delivery_mode", (int)dequeueOptions.MessageState);
        cmd.Parameters.AddParameter("queue_name", queueName);

        for (int i = 0; i < count; i++)
        {
          if (PayloadTypeName == "RAW")
          {
            OracleParameter rawPara = new OracleParameter("payload" + (i + 1), OracleDbType.Raw);
            rawPara.Direction = ParameterDirection.Output;
            cmd.Parameters.AddParameter(rawPara);
          }
          else
          {
            OracleParameter oraclePara = new OracleParameter("payload" + (i + 1), OracleDbType.Object);
            oraclePara.ObjectTypeName = PayloadTypeName;
            oraclePara.Direction = ParameterDirection.Output;
            cmd.Parameters.AddParameter(oraclePara);
          }
          OracleParameter oraPara = new OracleParameter("priority" + (i + 1).ToString(), OracleDbType.Integer);
          oraPara.Direction = ParameterDirection.Output;
          cmd.Parameters.AddParameter(oraPara);
          oraPara = new OracleParameter("delay" + (i + 1).ToString(), OracleDbType.Integer);
          oraPara.Direction = ParameterDirection.Output;
          cmd.Parameters.AddParameter(oraPara);
          oraPara = new OracleParameter("expiration" + (i + 1).ToString(), OracleDbType.Integer);
          oraPara.Direction = ParameterDirection.Output;
          cmd.Parameters.AddParameter(oraPara);
          oraPara = new OracleParameter("correlation" + (i + 1).ToString(), OracleDbType.VarChar);
          oraPara.Direction = ParameterDirection.Output;
          oraPara.Size = 128;
          cmd.Parameters.AddParameter(oraPara);
          oraPara = new OracleParameter("attempts" + (i + 1).ToString(), OracleDbType.Integer);
          oraPara.Direction = ParameterDirection.Output;
          cmd.Parameters.AddParameter(oraPara);
          oraPara = new OracleParameter("exception_queue" + (i + 1).ToString(), OracleDbType.VarChar);
          oraPara.Direction = ParameterDirection.Output;
          oraPara.Size = 62;
          cmd.Parameters.AddParameter(oraPara);
          oraPara = new OracleParameter("enqueue_time" + (i + 1).ToString(), OracleDbType.Date);
          oraPara.Direction = ParameterDirection.Output;
          cmd.Parameters.AddParameter(oraPara);
          oraPara = new OracleParameter("state" + (i + 1).ToString(), OracleDbType.Integer);
          oraPara.Direction = ParameterDirection.Output;
          cmd.Parameters.AddParameter(oraPara);
          oraPara = new OracleParameter("original_msgid" + (i + 1).ToString(), OracleDbType.Raw);
          oraPara.Size = 16;
          oraPara.Direction = ParameterDirection.Output;
          cmd.Parameters.AddParameter(oraPara);
          if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.00") >= 0)
          {
            OracleParameter trgrpPara = new OracleParameter("transaction_group" + (i + 1).ToString(), OracleDbType.VarChar);
            trgrpPara.Direction = ParameterDirection.Output;
            trgrpPara.Size = 30;
            cmd.Parameters.AddParameter(trgrpPara);
          }
          if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.02") >= 0)
          {
            OracleParameter modePara = new OracleParameter("mes_delivery_mode" + (i + 1).ToString(), OracleDbType.Integer);
            modePara.Direction = ParameterDirection.Output;
            cmd.Parameters.AddParameter(modePara);
          }
          OracleParameter nmPara = new OracleParameter("sender_id_name" + (i + 1).ToString(), OracleDbType.VarChar);
          nmPara.Direction = ParameterDirection.Output;
          cmd.Parameters.AddParameter(nmPara);
          OracleParameter addrPara = new OracleParameter("sender_id_address" + (i + 1).ToString(), OracleDbType.VarChar);
          addrPara.Direction = ParameterDirection.Output;
          cmd.Parameters.AddParameter(addrPara);
        }

        OracleParameter oraclePara1 = new OracleParameter("msgid", OracleDbType.Raw);
        oraclePara1.ArrayLength = count;
        oraclePara1.Size = 16;
        oraclePara1.Direction = ParameterDirection.Output;
        cmd.Parameters.AddParameter(oraclePara1);

        oraclePara1 = new OracleParameter("res", OracleDbType.Integer);
        oraclePara1.Direction = ParameterDirection.Output;
        cmd.Parameters.AddParameter(oraclePara1);

        cmd.ExecuteNonQuery();

        // res holds the number of messages actually dequeued, which can be lower than count. Only
        // that many results are built.
        int resCount = (int)cmd.Parameters["res"].Value;

        if (resCount == 0)
          return new QueueMessage[0];

        QueueMessage[] retVal;
        retVal = new QueueMessage[resCount];
        for (int i = 0; i < resCount; i++)
        {
          retVal[i] = new QueueMessage();
          if (PayloadTypeName == "RAW")
            retVal[i].BinaryPayload = new BinaryValue(cmd.Parameters["payload" + (i + 1).ToString()].Value as byte[]);
          else
            retVal[i].ObjectPayload = cmd.Parameters["payload" + (i + 1).ToString()].Value as ObjectValue;
          retVal[i].MessageProperties.Priority = (int)cmd.Parameters["priority" + (i + 1).ToString()].Value;
          retVal[i].MessageProperties.Expiration = (int)cmd.Parameters["delay" + (i + 1).ToString()].Value;
          retVal[i].MessageProperties.RetryCount = (int)cmd.Parameters["expiration" + (i + 1).ToString()].Value;
          retVal[i].MessageProperties.Correlation = cmd.Parameters["correlation" + (i + 1).ToString()].Value as String;
          retVal[i].MessageProperties.Attempts = (int)cmd.Parameters["attempts" + (i + 1).ToString()].Value;
          retVal[i].MessageProperties.ExceptionQueue = cmd.Parameters["exception_queue" + (i + 1).ToString()].Value as String;
          retVal[i].MessageProperties.EnqueueTime = (DateTime)cmd.Parameters["enqueue_time" + (i + 1).ToString()].Value;
          retVal[i].MessageProperties.Signature = (MessageSignature)cmd.Parameters["state" + (i + 1).ToString()].Value;
          retVal[i].MessageProperties.Payload = new RawPayload(cmd.Parameters["original_msgid" + (i + 1).ToString()].Value as byte[]);
          if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.00") >= 0)
            retVal[i].MessageProperties.OriginalMessageId = cmd.Parameters["transaction_group" + (i + 1).ToString()].Value as string;
          if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.02") >= 0)
            retVal[i].MessageProperties.MessageState = (OracleQueueDeliveryMode)cmd.Parameters["mes_delivery_mode" + (i + 1).ToString()].Value;
          string senderName = cmd.Parameters["sender_id_name" + (i + 1).ToString()].Value as string;
          if (senderName != null && senderName != String.Empty)
          {
            retVal[i].MessageProperties.Agent = new OracleQueueAgent(senderName);
            retVal[i].MessageProperties.Agent.Address = cmd.Parameters["sender_id_address" + (i + 1).ToString()].Value as string;
          }
          retVal[i].MessageId = new RawPayload(((byte[][])cmd.Parameters["msgid"].Value)[i]);
        }

        return retVal;
      }
    }

    /// <summary>
    /// Fallback dequeue that calls dbms_aq.dequeue up to count times in one block. Wait is forced
    /// to 0, and any exception, including an empty queue, ends the loop quietly. :res holds how
    /// many calls succeeded before that.
    /// </summary>
    private QueueMessage[] BatchDequeue(int count, DequeueOptions dequeueOptions)
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("DECLARE\n" +
        "  dequeue_options sys.dbms_aq.dequeue_options_t;\n" +
        "  mess_prop sys.dbms_aq.message_properties_t;\n");

      sb.Append("BEGIN\n" +
        "  dequeue_options.consumer_name      := :consumer_name;\n" +
        "  dequeue_options.dequeue_mode       := :dequeue_mode;\n" +
        "  dequeue_options.navigation         := :navigation;\n" +
        "  dequeue_options.visibility         := :visibility;\n" +
        "  dequeue_options.wait               := 0;\n" +
        "  dequeue_options.msgid              := :opt_msgid;\n" +
        "  dequeue_options.correlation        := :correlation;\n" +
        "  dequeue_options.deq_condition      := :deq_condition;\n" +
        "  dequeue_options.transformation     := :transformation;\n");
      if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.02") >= 0)
        sb.Append("  dequeue_options.delivery_mode      := :delivery_mode;\n");

      // :res starts at 0 and is set to i+1 after each successful dequeue. If the first call fails,
      // the caller sees zero messages.
      sb.Append("  :res := 0;\n");
      for (int i = 0; i < count; i++)
      {
        sb.Append(
          "  :payload" + (i + 1).ToString() + "           := NULL;\n" +
          "  :msgid(" + (i + 1).ToString() + ")           := NULL;\n" +
          "  :priority" + (i + 1).ToString() + "          := mess_prop.priority;\n" +
          "  :delay" + (i + 1).ToString() + "             := mess_prop.delay;\n" +
          "  :expiration" + (i + 1).ToString() + "        := mess_prop.expiration;\n" +
          "  :correlation" + (i + 1).ToString() + "       := mess_prop.correlation;\n" +
          "  :attempts" + (i + 1).ToString() + "          := mess_prop.attempts;\n" +
          "  :exception_queue" + (i + 1).ToString() + "   := mess_prop.exception_queue;\n" +
          "  :enqueue_time" + (i + 1).ToString() + "      := mess_prop.enqueue_time;\n" +
          "  :state" + (i + 1).ToString() + "             := mess_prop.state;\n" +
          "  :sender_id_name" + (i + 1).ToString() + "    := mess_prop.sender_id.name;\n" +
          "  :sender_id_address" + (i + 1).ToString() + " := mess_prop.sender_id.address;\n" +
          "  :original_msgid" + (i + 1).ToString() + "    := mess_prop.original_msgid;\n");
        if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.00") >= 0)
          sb.Append("  :transaction_group" + (i + 1).ToString() + " := mess_prop.transaction_group;\n");
        if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.02") >= 0)
          sb.Append("  :mes_delivery_mode" + (i + 1).ToString() + " := mess_prop.delivery_mode;\n");
      }
      for (int i = 0; i < count; i++)
      {
        sb.Append("sys.dbms_aq.dequeue(:queue_name, dequeue_options, mess_prop, :payload" + (i + 1).ToString() + ", :msgid(" + (i + 1).ToString() + "));\n");
        sb.Append(
          "  :priority" + (i + 1).ToString() + "          := mess_prop.priority;\n" +
          "  :delay" + (i + 1).ToString() + "             := mess_prop.delay;\n" +
          "  :expiration" + (i + 1).ToString() + "        := mess_prop.expiration;\n" +
          "  :correlation" + (i + 1).ToString() + "       := mess_prop.correlation;\n" +
          "  :attempts" + (i + 1).ToString() + "          := mess_prop.attempts;\n" +
          "  :exception_queue" + (i + 1).ToString() + "   := mess_prop.exception_queue;\n" +
          "  :enqueue_time" + (i + 1).ToString() + "      := mess_prop.enqueue_time;\n" +
          "  :state" + (i + 1).ToString() + "             := mess_prop.state;\n" +
          "  :sender_id_name" + (i + 1).ToString() + "    := mess_prop.sender_id.name;\n" +
          "  :sender_id_address" + (i + 1).ToString() + " := mess_prop.sender_id.address;\n" +
          "  :original_msgid" + (i + 1).ToString() + "    := mess_prop.original_msgid;\n");
        if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.00") >= 0)
          sb.Append("  :transaction_group" + (i + 1).ToString() + " := mess_prop.transaction_group;\n");
        if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.02") >= 0)
          sb.Append("  :mes_delivery_mode" + (i + 1).ToString() + " := mess_prop.delivery_mode;\n");
        sb.Append(":res := " + (i + 1).ToString() + ";\n");
      }
      // Every exception ends the block without error, so failures other than an empty queue also
      // just give a shorter result.
      sb.Append(@"EXCEPTION WHEN OTHERS then  NULL;");
      sb.Append("END;");

      using (OracleCommand cmd = new OracleCommand(sb.ToString(), Connection))
      {
        cmd.Parameters.AddParameter("consumer_name", dequeueOptions.ConsumerName);
        cmd.Parameters.AddParameter("dequeue_mode", (int)dequeueOptions.DequeueMode);
        cmd.Parameters.AddParameter("navigation", (int)dequeueOptions.Navigation);
        cmd.Parameters.AddParameter("visibility", (int)dequeueOptions.Visibility);
        cmd.Parameters.AddParameter("opt_msgid", dequeueOptions.Payload.Value);
        cmd.Parameters.AddParameter("correlation", dequeueOptions.MsgId);
        cmd.Parameters.AddParameter("deq_condition", dequeueOptions.CorrelationId);
        cmd.Parameters.AddParameter("transformation", dequeueOptions.Transformation);
        if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.02") >= 0)
          cmd.Parameters.AddParameter("delivery_mode", (int)dequeueOptions.MessageState);
        cmd.Parameters.AddParameter("queue_name", queueName);

        OracleParameter resPara1 = new OracleParameter("res", OracleDbType.Integer);
        resPara1.Direction = ParameterDirection.Output;
        cmd.Parameters.AddParameter(resPara1);

        for (int i = 0; i < count; i++)
        {
          OracleParameter payloadPara = new OracleParameter();
          payloadPara.ParameterName = "payload" + (i + 1).ToString();
          if (PayloadTypeName == "RAW")
            payloadPara.OracleDbType = OracleDbType.Raw;
          else if (PayloadTypeName == "XMLTYPE" || PayloadTypeName == "SYS.XMLTYPE")
            payloadPara.OracleDbType = OracleDbType.Xml;
          else
          {
            payloadPara.OracleDbType = OracleDbType.Object;
            payloadPara.ObjectTypeName = PayloadTypeName;
          }
          payloadPara.Direction = ParameterDirection.Output;
          cmd.Parameters.AddParameter(payloadPara);
          OracleParameter priorityPara = new OracleParameter("priority" + (i + 1).ToString(), OracleDbType.Integer);
          priorityPara.Direction = ParameterDirection.Output;
          cmd.Parameters.AddParameter(priorityPara);
          OracleParameter delayPara = new OracleParameter("delay" + (i + 1).ToString(), OracleDbType.Integer);
          delayPara.Direction = ParameterDirection.Output;
          cmd.Parameters.AddParameter(delayPara);
          OracleParameter expirationPara = new OracleParameter("expiration" + (i + 1).ToString(), OracleDbType.Integer);
          expirationPara.Direction = ParameterDirection.Output;
          cmd.Parameters.AddParameter(expirationPara);
          OracleParameter correlationPara = new OracleParameter("correlation" + (i + 1).ToString(), OracleDbType.VarChar);
          correlationPara.Direction = ParameterDirection.Output;
          correlationPara.Size = 128;
          cmd.Parameters.AddParameter(correlationPara);
          OracleParameter attemptsPara = new OracleParameter("attempts" + (i + 1).ToString(), OracleDbType.Integer);
          attemptsPara.Direction = ParameterDirection.Output;
          cmd.Parameters.AddParameter(attemptsPara);
          OracleParameter exceptPara = new OracleParameter("exception_queue" + (i + 1).ToString(), OracleDbType.VarChar);
          exceptPara.Direction = ParameterDirection.Output;
          exceptPara.Size = 62;
          cmd.Parameters.AddParameter(exceptPara);
          OracleParameter enqTimePara = new OracleParameter("enqueue_time" + (i + 1).ToString(), OracleDbType.Date);
          enqTimePara.Direction = ParameterDirection.Output;
          cmd.Parameters.AddParameter(enqTimePara);
          OracleParameter statePara = new OracleParameter("state" + (i + 1).ToString(), OracleDbType.Integer);
          statePara.Direction = ParameterDirection.Output;
          cmd.Parameters.AddParameter(statePara);
          OracleParameter origidPara = new OracleParameter("original_msgid" + (i + 1).ToString(), OracleDbType.Raw);
          origidPara.Size = 16;
          origidPara.Direction = ParameterDirection.Output;
          cmd.Parameters.AddParameter(origidPara);
          if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.00") >= 0)
          {
            OracleParameter trgrpPara = new OracleParameter("transaction_group" + (i + 1).ToString(), OracleDbType.VarChar);
            trgrpPara.Direction = ParameterDirection.Output;
            trgrpPara.Size = 30;
            cmd.Parameters.AddParameter(trgrpPara);
          }
          if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.02") >= 0)
          {
            OracleParameter trgrpPara = new OracleParameter("mes_delivery_mode" + (i + 1).ToString(), OracleDbType.Integer);
            trgrpPara.Direction = ParameterDirection.Output;
            cmd.Parameters.AddParameter(trgrpPara);
          }
          OracleParameter nmPara = new OracleParameter("sender_id_name" + (i + 1).ToString(), OracleDbType.VarChar);
          nmPara.Direction = ParameterDirection.Output;
          cmd.Parameters.AddParameter(nmPara);
          OracleParameter addrPara = new OracleParameter("sender_id_address" + (i + 1).ToString(), OracleDbType.VarChar);
          addrPara.Direction = ParameterDirection.Output;
          cmd.Parameters.AddParameter(addrPara);
        }

        OracleParameter oraclePara = new OracleParameter("msgid", OracleDbType.Raw);
        oraclePara.ArrayLength = count;
        oraclePara.Size = 16;
        oraclePara.Direction = ParameterDirection.Output;
        cmd.Parameters.AddParameter(oraclePara);

        cmd.ExecuteNonQuery();

        int resCount = (int)cmd.Parameters["res"].Value;
        if (resCount == 0)
          return new QueueMessage[0];

        QueueMessage[] retVal;
        retVal = new QueueMessage[resCount];
        for (int i = 0; i < resCount; i++)
        {
          retVal[i] = new QueueMessage();
          if (PayloadTypeName == "RAW")
            retVal[i].BinaryPayload = new BinaryValue(cmd.Parameters["payload" + (i + 1).ToString()].Value as byte[]);
          else if (PayloadTypeName == "XMLTYPE" || PayloadTypeName == "SYS.XMLTYPE")
            retVal[i].XmlPayload = cmd.Parameters["payload" + (i + 1).ToString()].OracleValue as OracleXml;
          else
            retVal[i].ObjectPayload = cmd.Parameters["payload" + (i + 1).ToString()].Value as ObjectValue;
          retVal[i].MessageProperties.Priority = (int)cmd.Parameters["priority" + (i + 1).ToString()].Value;
          retVal[i].MessageProperties.Expiration = (int)cmd.Parameters["delay" + (i + 1).ToString()].Value;
          retVal[i].MessageProperties.RetryCount = (int)cmd.Parameters["expiration" + (i + 1).ToString()].Value;
          retVal[i].MessageProperties.Correlation = cmd.Parameters["correlation" + (i + 1).ToString()].Value as String;
          retVal[i].MessageProperties.Attempts = (int)cmd.Parameters["attempts" + (i + 1).ToString()].Value;
          retVal[i].MessageProperties.ExceptionQueue = cmd.Parameters["exception_queue" + (i + 1).ToString()].Value as String;
          retVal[i].MessageProperties.EnqueueTime = (DateTime)cmd.Parameters["enqueue_time" + (i + 1).ToString()].Value;
          retVal[i].MessageProperties.Signature = (MessageSignature)cmd.Parameters["state" + (i + 1).ToString()].Value;
          retVal[i].MessageProperties.Payload = new RawPayload(cmd.Parameters["original_msgid" + (i + 1).ToString()].Value as byte[]);
          if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.00") >= 0)
            retVal[i].MessageProperties.OriginalMessageId = cmd.Parameters["transaction_group" + (i + 1).ToString()].Value as string;
          if (NameUtil.NormalizeVersion(Connection.ServerVersion).CompareTo("10.02") >= 0)
            retVal[i].MessageProperties.MessageState = (OracleQueueDeliveryMode)cmd.Parameters["mes_delivery_mode" + (i + 1).ToString()].Value;
          string senderName = cmd.Parameters["sender_id_name" + (i + 1).ToString()].Value as string;
          if (senderName != null && senderName != String.Empty)
          {
            retVal[i].MessageProperties.Agent = new OracleQueueAgent(senderName);
            retVal[i].MessageProperties.Agent.Address = cmd.Parameters["sender_id_address" + (i + 1).ToString()].Value as string;
          }
          retVal[i].MessageId = new RawPayload(((byte[][])cmd.Parameters["msgid"].Value)[i]);
        }

        return retVal;
      }
    }

    public OracleQueueAgent ListenDequeue(AgentList agents)
    {
      OracleQueueDeliveryMode newMode;
      return ListenDequeue(agents, -1, OracleQueueDeliveryMode.Persistent, out newMode);
    }

    public OracleQueueAgent ListenDequeue(AgentList agents, int waitTime)
    {
      OracleQueueDeliveryMode newMode;
      return ListenDequeue(agents, waitTime, OracleQueueDeliveryMode.Persistent, out newMode);
    }

    /// <summary>
    /// The instance overloads need an open Connection. The static overloads take the connection
    /// directly and listen on any queues the agents name.
    /// </summary>
    public OracleQueueAgent ListenDequeue(AgentList agents, int waitTime, OracleQueueDeliveryMode listenDelivMode, out OracleQueueDeliveryMode newMode)
    {
      CheckConnection();
      return ListenDequeue(agents, waitTime, listenDelivMode, out newMode, oraConnection);
    }

    public static OracleQueueAgent ListenDequeue(AgentList agents, OracleConnection connection)
    {
      OracleQueueDeliveryMode newMode;
      return ListenDequeue(agents, -1, OracleQueueDeliveryMode.Persistent, out newMode, connection);
    }

    public static OracleQueueAgent ListenDequeue(AgentList agents, int waitTime, OracleConnection connection)
    {
      OracleQueueDeliveryMode newMode;
      return ListenDequeue(agents, waitTime, OracleQueueDeliveryMode.Persistent, out newMode, connection);
    }

    /// <summary>
    /// Waits until a message is available for one of the agents and returns that agent. With
    /// servers from "10.02", the delivery mode of the message found is also returned. A wait of -1
    /// is what the parameterless overloads pass.
    /// </summary>
    public static OracleQueueAgent ListenDequeue(AgentList agents, int waitTime, OracleQueueDeliveryMode listenDelivMode, out OracleQueueDeliveryMode newMode, OracleConnection connection)
    {
      if (connection == null)
        throw new ArgumentNullException("connection");
      if (connection.State != ConnectionState.Open)
        throw ExceptionFactory.ConnectionNotOpenError();

      if (agents == null)
        throw new ArgumentNullException("agents");

      // An empty agent list returns null with Persistent mode and does not call the server.
      if (agents.Count == 0)
      {
        newMode = OracleQueueDeliveryMode.Persistent;
        return null;
      }

      StringBuilder sb = new StringBuilder();
      sb.Append("DECLARE\n  agent_list sys.dbms_aq.aq$_agent_list_t;\n  agent      sys.aq$_agent;\nBEGIN\n");
      for (int i = 0; i < agents.Count; i++)
        sb.Append("  agent_list(" + (i + 1).ToString() + ") := sys.aq$_agent(:agent_name" + (i + 1).ToString() + ", :agent_address" + (i + 1).ToString() + ", 0);\n");
      if (NameUtil.NormalizeVersion(connection.ServerVersion).CompareTo("10.02") >= 0)
        sb.Append("  sys.dbms_aq.listen(agent_list, :wait, :listen_delivery_mode, agent, :message_delivery_mode);\n");
      else
        sb.Append("  sys.dbms_aq.listen(agent_list, :wait, agent);\n");
      sb.Append("  :agent_name    := agent.name;\n  :agent_address := agent.address;\nEND;\n");

      using (OracleCommand cmd = new OracleCommand(sb.ToString(), connection))
      {
        for (int i = 0; i < agents.Count; i++)
        {
          cmd.Parameters.AddParameter("agent_name" + (i + 1).ToString(), agents.GetAgent(i).Name);
          cmd.Parameters.AddParameter("agent_address" + (i + 1).ToString(), agents.GetAgent(i).Address);
        }
        cmd.Parameters.AddParameter("wait", waitTime);
        OracleParameter oraclePara = new OracleParameter("agent_name", OracleDbType.VarChar);
        oraclePara.Direction = ParameterDirection.Output;
        cmd.Parameters.AddParameter(oraclePara);
        oraclePara = new OracleParameter("agent_address", OracleDbType.VarChar);
        oraclePara.Direction = ParameterDirection.Output;
        cmd.Parameters.AddParameter(oraclePara);
        if (NameUtil.NormalizeVersion(connection.ServerVersion).CompareTo("10.02") >= 0)
        {
          cmd.Parameters.AddParameter("listen_delivery_mode", (int)listenDelivMode);
          oraclePara = new OracleParameter("message_delivery_mode", OracleDbType.Integer);
          oraclePara.Direction = ParameterDirection.Output;
          cmd.Parameters.AddParameter(oraclePara);
        }

        cmd.ExecuteNonQuery();

        OracleQueueAgent retAgent = new OracleQueueAgent();
        retAgent.Name = cmd.Parameters["agent_name"].Value as string;
        retAgent.Address = cmd.Parameters["agent_address"].Value as string;
        newMode = OracleQueueDeliveryMode.Persistent;
        // On servers before "10.02" the mode is always reported as Persistent, because listen does
        // not return it there.
        if (NameUtil.NormalizeVersion(connection.ServerVersion).CompareTo("10.02") >= 0)
          newMode = (OracleQueueDeliveryMode)cmd.Parameters["message_delivery_mode"].Value;

        return retAgent;
      }
    }

    private bool ShouldSerializeEnqueueOptions()
    {
      // The designer serializes the options only when they differ from a freshly constructed
      // default.
      return (!EnqueueOptions.Equals(new EnqueueOptions()));
    }

    private void ResetEnqueueOptions()
    {
      EnqueueOptions = new EnqueueOptions();
    }

    private bool ShouldSerializeDequeueOptions()
    {
      return (!DequeueOptions.Equals(new DequeueOptions()));
    }

    private void ResetDequeueOptions()
    {
      DequeueOptions = new DequeueOptions();
    }

    private bool ShouldSerializeProperties()
    {
      return (!Properties.Equals(new MessageProperties()));
    }

    private void ResetProperties()
    {
      Properties = new MessageProperties();
    }

    private bool ShouldSerializeConnection()
    {
      // The connection is serialized when it is set, or when the field marks it as coming from the
      // connection attribute.
      return (oraConnByConnectionAttr || Connection != null);
    }

    #endregion

    #region ISupportInitialize Members

    public void BeginInit()
    {
      // While the designer is initializing the component, setting QueueName does not clear the
      // cached payload type names.
      isInitializeAssigning = true;
    }

    public void EndInit()
    {
      isInitializeAssigning = false;
    }

    #endregion

    #region Event handling

    // OCI: the notification subscription runs on the OCI client (ConnectionContext, OciConnection, OciNativeApi, EventOperateCollector), which no file holds and can't be had (#if OCI keeps it out of the build);
    // EnableAsyncEvent refuses the direct client, the only one that opens here
#if OCI
    private Devart.Common.EventOperateCollector AsyncEventCollector
    {
      get
      {
        // Created lazily on first use. The finalizer disposes it so any GCHandles it holds are
        // released.
        if (asyncEventCollector == null)
          asyncEventCollector = new Devart.Common.EventOperateCollector();
        return asyncEventCollector;
      }
    }
#endif

    private void EnableAsyncEvent()
    {
      CheckConnection();

      // Native subscriptions need the OCI client, so Direct mode is rejected before any native
      // handle is allocated.
      if (Connection.Direct)
        throw new NotSupportedException("AsyncNotification is not supported in Direct-mode.");

#if OCI
      // Handles already held by the collector are processed before a new subscription is set up.
      if (asyncEventCollector != null)
        asyncEventCollector.EventOperate();

      ConnectionContext context = (ConnectionContext)Connection.GetInternalConnection().GetSession();
      OciConnection conn = context.GetOciConnection();
      OciNativeApi oci = conn.GetNativeApi();
      string oraServerVer = context.ServerVersion;

      if (oraServerVer.CompareTo("10.02") >= 0)
      {
        if (oraServerVer.CompareTo("10.00") >= 0 && conn.OracleLibraryVersion < 10000000 ||
            oraServerVer.CompareTo("10.00") < 0 && conn.OracleLibraryVersion >= 10000000)
          throw new NotSupportedException("Cannot enable AsyncNotification: OCI version doesn't much Oracle server version.");
      }

      IntPtr subscrHndl;
      conn.CheckError(oci.OCIHandleAlloc(conn.EnvironmentHandle, out subscrHndl, OciHandleSubscription, 0u, 0u));
      HandleRef handle = new HandleRef(this, subscrHndl);

      try
      {
        Encoding encoding = conn.Encoding;

        string fullQName = QueueName;
        string consumerName = DequeueOptions.ConsumerName;
        // With a consumer name, the subscription name becomes "QUEUE:CONSUMER", with the consumer
        // upper-cased. For example, queue HR.Q1 and consumer app1 give "HR.Q1:APP1".
        if (consumerName != null && consumerName != "")
          fullQName += ":" + consumerName.ToUpper();
        // The name is encoded with the connection's own encoding, and the attribute length passed
        // below is the byte count, not the character count.
        byte[] qname = encoding.GetBytes(fullQName);
        int len = qname.Length;

        // The notification port applies to the whole environment and is shared by every instance
        // through the static field. Zero leaves the environment's port unchanged.
        if (notificationPort != 0)
          conn.CheckError(oci.OCIAttrSet(conn.EnvironmentHandle, OciHandleEnvironment, ref notificationPort, 4, OciAttrSubscriptionPort, conn.ErrorHandle));

        conn.CheckError(oci.OCIAttrSet(handle, OciHandleSubscription, qname, len, OciAttrSubscriptionName, conn.ErrorHandle));
        // Namespace value 1 is passed as a 4-byte integer to match the attribute size given to
        // OCIAttrSet.
        int subscriptionNamespace = 1;
        conn.CheckError(oci.OCIAttrSet(handle, OciHandleSubscription, ref subscriptionNamespace, 4, OciAttrSubscriptionNamespace, conn.ErrorHandle));

        // Notify callback and context
        delegateCallback = new OciNativeApi.OCICallbackSubscription(NotifyProc);
        nullContextPtr = Marshal.AllocHGlobal(nullContext.Length);
        Marshal.Copy(nullContext, 0, nullContextPtr, nullContext.Length);
        // Scratch buffer for marshalling the one-field struct, used to obtain the native function
        // pointer behind the delegate. It is freed in the finally block whether or not marshalling
        // succeeds.
        IntPtr temp = Marshal.AllocHGlobal(20);
        TempStruct tempStruct;
        try
        {
          tempStruct.delegateCallback = delegateCallback;
          // The delegate is pinned in a GCHandle so the garbage collector cannot collect it while
          // native code can still call it.
          callbackHandle = GCHandle.Alloc(tempStruct.delegateCallback, GCHandleType.Normal);
          Marshal.StructureToPtr(tempStruct, temp, false);
          nullContextPtr = Marshal.ReadIntPtr(temp);
        }
        finally
        {
          Marshal.FreeHGlobal(temp);
        }
        // A normal GCHandle keeps this instance reachable while the native layer holds its address
        // as the subscription context. The handle is handed to the event collector so it can be
        // released later rather than leaking.
        GCHandle queueHndl = GCHandle.Alloc(this, GCHandleType.Normal);

        IntPtr ptrQueueHndl = (IntPtr)queueHndl;
        AsyncEventCollector.AddGCHandle(queueHndl);

        conn.CheckError(oci.OCIAttrSet(handle, OciHandleSubscription, nullContextPtr, 0, OciAttrSubscriptionCallback, conn.ErrorHandle));
        conn.CheckError(oci.OCIAttrSet(handle, OciHandleSubscription, ptrQueueHndl, 0, OciAttrSubscriptionContext, conn.ErrorHandle));

        // Registration is the last step because the name, namespace, callback and context
        // attributes must all be on the handle before the subscription is registered.
        conn.CheckError(oci.OCISubscriptionRegister(context.ServiceContext, ref subscrHndl, 1, conn.ErrorHandle, 0));
      }
      catch
      {
        // If any step after allocation fails, the subscription handle is freed before the
        // exception propagates, so a failed enable does not leave a native handle behind. The
        // literal 13 is the same handle type as OciHandleSubscription.
        oci.OCIHandleFree(handle, 13);
        throw;
      }

      // The handle is stored only after registration succeeded. DisableAsyncEvent uses a zero
      // handle to mean nothing is registered.
      subscriptHandle = handle;
#endif
    }

    private void DisableAsyncEvent()
    {
      // Returns quietly when nothing was registered, so turning notifications off twice, or when
      // they were never on, does not throw.
      if (subscriptHandle.Handle == IntPtr.Zero)
        return;

      CheckConnection();

      if (Connection.Direct)
        throw new NotSupportedException("This operation is not supported in Direct=true mode.");

#if OCI
      ConnectionContext context = (ConnectionContext)Connection.GetInternalConnection().GetSession();
      OciConnection conn = context.GetOciConnection();
      OciNativeApi oci = conn.GetNativeApi();

      // The subscription is unregistered before its handle is freed. The field is then reset to an
      // empty HandleRef so the guard above treats it as unregistered.
      conn.CheckError(oci.OCISubscriptionUnRegister(context.ServiceContext, subscriptHandle, conn.ErrorHandle, 0));
      oci.OCIHandleFree(subscriptHandle, 13);
      subscriptHandle = new HandleRef();
#endif
    }

#if OCI
    private static int NotifyProc(IntPtr context, IntPtr subscrHndl, IntPtr payload, UInt32 payloadl, IntPtr descriptor, UInt32 mode)
    {
      // Static entry point for native subscription callbacks. The context pointer is the GCHandle
      // allocated for this instance when notifications were enabled, so casting it back through
      // GCHandle yields the owning OracleQueue and routes the call to that instance.
      return ((OracleQueue)(((GCHandle)context).Target)).OnNotifyProc(context, subscrHndl, payload, payloadl, descriptor, mode);
    }

    /// <summary>
    /// Called on the notification path. It reads the message id and properties from the
    /// notification descriptor and raises AsyncReplyEvent with them; no payload is read here.
    /// </summary>
    internal short OnNotifyProc(IntPtr context, IntPtr subscrHndl, IntPtr payload, UInt32 payloadl, IntPtr descriptor, UInt32 mode)
    {
      HandleRef handle = new HandleRef(this, descriptor);
      // Uses the session of the current Connection, so Connection must still be open and be the
      // one used to subscribe when a notification arrives.
      ConnectionContext connectionContext = (ConnectionContext)Connection.GetInternalConnection().GetSession();
      OciConnection conn = connectionContext.GetOciConnection();
      QueueMessage body = MessageFromNotification(handle, conn, this, connectionContext.ServerVersion);

      if (AsyncReplyEvent != null)
        AsyncReplyEvent(this, new OracleEventArgs(body.MessageId, body.MessageProperties));

      // Returns the OCI continue code to the native caller after the event handlers have run.
      return OciContinue;
    }

    /// <summary>
    /// Builds a QueueMessage from an OCI notification descriptor. The message id and properties are
    /// filled in, and the payload is left unset. Every attribute read goes through CheckError, so
    /// any OCI failure throws instead of returning a partial message.
    /// </summary>
    internal static QueueMessage MessageFromNotification(HandleRef handle, OciConnection connect, object source, string serverVersion)
    {
      QueueMessage retVal = new QueueMessage();
      OciNativeApi oci = connect.GetNativeApi();

      IntPtr value;
      IntPtr valueLength;
      connect.CheckError(oci.OCIAttrGet(handle, OciDescriptorNotification, out value, out valueLength, OciAttrNotificationMessageId, connect.ErrorHandle));
      int len = (int)valueLength;
      byte[] lcrRef = null;
      // A zero-length id leaves the array null. RawPayload is then built from null rather than
      // from an empty array.
      if (len != 0)
      {
        lcrRef = new byte[len];
        for (int i = 0; i < len; i++)
          lcrRef[i] = Marshal.ReadByte(value, i + 4);
      }
      retVal.MessageId = new RawPayload(lcrRef);

      connect.CheckError(oci.OCIAttrGet(handle, OciDescriptorNotification, out value, out valueLength, OciAttrMessageProperties, connect.ErrorHandle));
      HandleRef nfProps = new HandleRef(source, value);

      connect.CheckError(oci.OCIAttrGet(nfProps, OciDescriptorMessageProperties, out value, out valueLength, OciAttrPriority, connect.ErrorHandle));
      // Integer attributes come back in a pointer-sized out value. On 64-bit processes it is
      // narrowed from Int64 to int, so only the low 32 bits are kept.
      if (IntPtr.Size == 4)
        retVal.MessageProperties.Priority = value.ToInt32();
      else
        retVal.MessageProperties.Priority = (int)value.ToInt64();

      connect.CheckError(oci.OCIAttrGet(nfProps, OciDescriptorMessageProperties, out value, out valueLength, OciAttrDelay, connect.ErrorHandle));
      if (IntPtr.Size == 4)
        retVal.MessageProperties.Expiration = value.ToInt32();
      else
        retVal.MessageProperties.Expiration = (int)value.ToInt64();

      connect.CheckError(oci.OCIAttrGet(nfProps, OciDescriptorMessageProperties, out value, out valueLength, OciAttrExpiration, connect.ErrorHandle));
      if (IntPtr.Size == 4)
        retVal.MessageProperties.RetryCount = value.ToInt32();
      else
        retVal.MessageProperties.RetryCount = (int)value.ToInt64();

      connect.CheckError(oci.OCIAttrGet(nfProps, OciDescriptorMessageProperties, out value, out valueLength, OciAttrCorrelation, connect.ErrorHandle));
      len = (int)valueLength;
      // String attributes are read only when the reported length is positive, so a missing
      // correlation or exception queue leaves the default value in place. They are decoded as ANSI
      // over exactly len bytes.
      if (len > 0)
        retVal.MessageProperties.Correlation = Marshal.PtrToStringAnsi(value, len);

      connect.CheckError(oci.OCIAttrGet(nfProps, OciDescriptorMessageProperties, out value, out valueLength, OciAttrAttempts, connect.ErrorHandle));
      if (IntPtr.Size == 4)
        retVal.MessageProperties.Attempts = value.ToInt32();
      else
        retVal.MessageProperties.Attempts = (int)value.ToInt64();

      connect.CheckError(oci.OCIAttrGet(nfProps, OciDescriptorMessageProperties, out value, out valueLength, OciAttrExceptionQueue, connect.ErrorHandle));
      len = (int)valueLength;
      if (len > 0)
        retVal.MessageProperties.ExceptionQueue = Marshal.PtrToStringAnsi(value, len);

      // A 7-byte unmanaged buffer receives the enqueue date: a 2-byte year at offset 0, then one
      // byte each for month, day, hour, minute and second at offsets 2 to 6. It is freed in
      // finally even if the read throws.
      IntPtr datePtr = Marshal.AllocHGlobal(7);
      int year, mon, day, hour, min, sec;
      try
      {
        connect.CheckError(oci.OCIAttrGet(nfProps, OciDescriptorMessageProperties, datePtr, out valueLength, OciAttrEnqueueTime, connect.ErrorHandle));
        year = Marshal.ReadInt16(datePtr, 0);
        mon = Marshal.ReadByte(datePtr, 2);
        day = Marshal.ReadByte(datePtr, 3);
        hour = Marshal.ReadByte(datePtr, 4);
        min = Marshal.ReadByte(datePtr, 5);
        sec = Marshal.ReadByte(datePtr, 6);
      }
      finally
      {
        Marshal.FreeHGlobal(datePtr);
      }
      // Milliseconds are always zero because the 7-byte layout carries only whole seconds. Month
      // or day values out of range would make the DateTime constructor throw.
      retVal.MessageProperties.EnqueueTime = new DateTime(year, mon, day, hour, min, sec, 0);

      connect.CheckError(oci.OCIAttrGet(nfProps, OciDescriptorMessageProperties, out value, out valueLength, OciAttrMessageState, connect.ErrorHandle));
      int stVal = (int)value;
      // Only states 0 to 3 are mapped. Any other value leaves Signature at its default.
      switch (stVal)
      {
        case 0:
          retVal.MessageProperties.Signature = MessageSignature.Ready;
          break;
        case 1:
          retVal.MessageProperties.Signature = MessageSignature.Waiting;
          break;
        case 2:
          retVal.MessageProperties.Signature = MessageSignature.Processed;
          break;
        case 3:
          retVal.MessageProperties.Signature = MessageSignature.Expired;
          break;
      }

      connect.CheckError(oci.OCIAttrGet(nfProps, OciDescriptorMessageProperties, out value, out valueLength, OciAttrSenderId, connect.ErrorHandle));
      // The sender id is itself an agent descriptor, so its name and address are read with
      // OciDescriptorAgent instead of the message-properties descriptor.
      HandleRef senderRef = new HandleRef(source, value);

      connect.CheckError(oci.OCIAttrGet(senderRef, OciDescriptorAgent, out value, out valueLength, OciAttrAgentName, connect.ErrorHandle));
      len = (int)valueLength;
      if (len > 0)
        retVal.MessageProperties.Agent.Name = Marshal.PtrToStringAnsi(value, len);
      connect.CheckError(oci.OCIAttrGet(senderRef, OciDescriptorAgent, out value, out valueLength, OciAttrAgentAddress, connect.ErrorHandle));
      len = (int)valueLength;
      if (len > 0)
        retVal.MessageProperties.Agent.Address = Marshal.PtrToStringAnsi(value, len);

      connect.CheckError(oci.OCIAttrGet(nfProps, OciDescriptorMessageProperties, out value, out valueLength, OciAttrOriginalMessageId, connect.ErrorHandle));
      len = (int)valueLength;
      lcrRef = null;
      if (len != 0)
      {
        lcrRef = new byte[len];
        for (int i = 0; i < len; i++)
          lcrRef[i] = Marshal.ReadByte(value, i + 4);
      }
      retVal.MessageProperties.Payload = new RawPayload(lcrRef);
      // The transaction attribute is read only for server versions "10.00" and later.
      // serverVersion is compared as a string, so it must be in the same zero-padded form as
      // "10.00".
      if (serverVersion.CompareTo("10.00") >= 0)
      {
        connect.CheckError(oci.OCIAttrGet(nfProps, OciDescriptorMessageProperties, out value, out valueLength, OciAttrTransactionNumber, connect.ErrorHandle));
        len = (int)valueLength;
        if (len > 0)
          retVal.MessageProperties.OriginalMessageId = Marshal.PtrToStringAnsi(value, len);
      }

      if (serverVersion.CompareTo("10.02") >= 0)
      {
        connect.CheckError(oci.OCIAttrGet(nfProps, OciDescriptorMessageProperties, out value, out valueLength, OciAttrMessageDeliveryMode, connect.ErrorHandle));
        // Only delivery modes 1 and 2 are mapped. Other values leave MessageState at its default.
        switch ((int)value)
        {
          case 1:
            retVal.MessageProperties.MessageState = OracleQueueDeliveryMode.Persistent;
            break;
          case 2:
            retVal.MessageProperties.MessageState = OracleQueueDeliveryMode.Buffered;
            break;
        }
      }

      return retVal;
    }

#endif
    #endregion

    #region Properties

    /// <summary>
    /// Names without quotes are upper-cased, and a quoted owner or name keeps its case. For
    /// example, "hr.orders" is stored as "HR.ORDERS".
    /// </summary>
    public string QueueName
    {
      get
      {
        if (queueName == null)
          return String.Empty;
        return queueName;
      }
      set
      {
        if (queueName != value)
        {
          if (value != null && value != String.Empty)
          {
            string queueOwner, localQueueName;
            IdentifierHelper.SplitQualifiedName(value, out queueOwner, out localQueueName, false);
            if (queueOwner != null && queueOwner != String.Empty && !IdentifierHelper.IsQuoted(queueOwner))
              queueOwner = queueOwner.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
            if (localQueueName != null && localQueueName != String.Empty && !IdentifierHelper.IsQuoted(localQueueName))
              localQueueName = localQueueName.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
            if (queueOwner != null && queueOwner != String.Empty)
              queueName = queueOwner + "." + localQueueName;
            else
              queueName = localQueueName;
          }
          else
            queueName = value;

          // Clear payload property to give a new range of values.
          if (!isInitializeAssigning)
          {
            payloadTypeName = null;
            payloadArrTypeName = null;
          }
        }
      }
    }

    /// <summary>
    /// Static and shared by every instance. It is read only when a subscription is enabled, so
    /// changing it does not affect existing subscriptions.
    /// </summary>
    public static int NotificationPort
    {
      get
      {
        return notificationPort;
      }
      set
      {
        notificationPort = value;
      }
    }

    public EnqueueOptions EnqueueOptions
    {
      get
      {
        if (enqOpt == null)
          enqOpt = new EnqueueOptions();
        return enqOpt;
      }
      set
      {
        enqOpt = value;
      }
    }

    public DequeueOptions DequeueOptions
    {
      get
      {
        if (deqOpt == null)
          deqOpt = new DequeueOptions();
        return deqOpt;
      }
      set
      {
        deqOpt = value;
      }
    }

    public OracleConnection Connection
    {
      get
      {
        return oraConnection;
      }
      set
      {
        oraConnection = value;
      }
    }

    /// <summary>
    /// Normalized the same way as QueueName. The getter returns an empty string instead of null so
    /// callers can compare it with "RAW" without a null check.
    /// </summary>
    public string PayloadTypeName
    {
      get
      {
        if (payloadTypeName == null)
          return "";
        return payloadTypeName;
      }
      set
      {
        if (value != null && value != string.Empty)
        {
          string payloadOwner, payloadName;
          IdentifierHelper.SplitQualifiedName(value, out payloadOwner, out payloadName, false);
          if (payloadOwner != null && payloadOwner != String.Empty && !IdentifierHelper.IsQuoted(payloadOwner))
            payloadOwner = payloadOwner.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
          if (payloadName != null && payloadName != String.Empty && !IdentifierHelper.IsQuoted(payloadName))
            payloadName = payloadName.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
          if (payloadOwner != null && payloadOwner != String.Empty)
            payloadTypeName = payloadOwner + "." + payloadName;
          else
            payloadTypeName = payloadName;
        }
        else
          payloadTypeName = value;
      }
    }

    public string PayloadArrayTypeName
    {
      get
      {
        return payloadArrTypeName;
      }
      set
      {
        if (value != null && value != string.Empty)
        {
          string payloadOwner, payloadName;
          IdentifierHelper.SplitQualifiedName(value, out payloadOwner, out payloadName, false);
          if (payloadOwner != null && payloadOwner != String.Empty && !IdentifierHelper.IsQuoted(payloadOwner))
            payloadOwner = payloadOwner.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
          if (payloadName != null && payloadName != String.Empty && !IdentifierHelper.IsQuoted(payloadName))
            payloadName = payloadName.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
          if (payloadOwner != null && payloadOwner != String.Empty)
            payloadArrTypeName = payloadOwner + "." + payloadName;
          else
            payloadArrTypeName = payloadName;
        }
        else
          payloadArrTypeName = value;
      }
    }

    public MessageProperties Properties
    {
      get
      {
        if (msgProps == null)
          msgProps = new MessageProperties();
        return msgProps;
      }
      set
      {
        msgProps = value;
      }
    }

    /// <summary>
    /// The subscription is registered or unregistered only when the value actually changes. The
    /// flag is updated only after the native call succeeds, so a failed enable leaves it false.
    /// </summary>
    public bool AsyncNotification
    {
      get
      {
        return isNotification;
      }
      // Setting true again while already enabled does nothing, so a second subscription is never
      // registered.
      set
      {
        if (!isNotification && value)
          EnableAsyncEvent();
        else if (isNotification && !value)
          DisableAsyncEvent();
        isNotification = value;
      }
    }

    #endregion

    #region Events

#if OCI
    public event AsyncEventHandler AsyncReplyEvent;
#endif

    #endregion

    #region Fields

    private static int notificationPort;
    private OracleConnection oraConnection;
    private bool isInitializeAssigning;
    private HandleRef subscriptHandle;
    private bool isNotification;
#if OCI
    private OciNativeApi.OCICallbackSubscription delegateCallback;
#endif
    private bool oraConnByConnectionAttr;
#if OCI
    private Devart.Common.EventOperateCollector asyncEventCollector;
#endif
    private GCHandle callbackHandle;
    private IntPtr nullContextPtr;
    private string queueName = "";
    private EnqueueOptions enqOpt = new EnqueueOptions();
    private DequeueOptions deqOpt = new DequeueOptions();
    private MessageProperties msgProps = new MessageProperties();
    private string payloadTypeName = "";
    private string payloadArrTypeName = "";
    internal static byte[] nullContext = new byte[] { 0x55, 0x8B, 0xEC, 0x51, 0x8B, 0x45, 0x1C, 0x50, 0x8B,
                                                      0x45, 0x18, 0x50, 0x8B, 0x45, 0x14, 0x50, 0x8B, 0x45, 0x10,
                                                      0x50, 0x8B, 0x45, 0x0C, 0x50, 0x8B, 0x45, 0x08, 0x50, 0xB8,
                                                      0x00, 0x00, 0x00, 0x00, 0xFF, 0xD0, 0x89, 0x45, 0xFC, 0x8B,
                                                      0x45, 0xFC, 0x59, 0x5D, 0xC3 };
#if OCI
    internal struct TempStruct
    {
      public OciNativeApi.OCICallbackSubscription delegateCallback;
    }
#endif
    #endregion
  }
}
