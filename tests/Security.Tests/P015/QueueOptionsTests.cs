using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using Devart.Data.Oracle;
using Xunit;

namespace Security.Tests.P015
{
  /// <summary>The name and option rules the AQ classes build their DBMS_AQADM calls from.</summary>
  public class QueueOptionsTests
  {
    [Fact]
    public void QualifiedNamesSplitAndQuoteAsTheDictionaryStoresThem()
    {
      string schema, name;
      IdentifierHelper.SplitQualifiedName("scott.\"My.Queue\"", out schema, out name, true);
      Assert.Equal(new[] { "scott", "My.Queue" }, new[] { schema, name });
      IdentifierHelper.SplitQualifiedName("msg_queue", out schema, out name, true);
      Assert.Null(schema);
      Assert.Equal("\"msg_queue\"", IdentifierHelper.QuoteIfNeeded(name));
      Assert.Equal("MSG$1", IdentifierHelper.QuoteIfNeeded("MSG$1"));
      Assert.Equal("\"SELECT\"", IdentifierHelper.QuoteIfNeeded("SELECT"));
      Assert.Equal("PRIORITY,ENQ_TIME", IdentifierHelper.FormatSortOrder(OracleQueueSortOrder.PriorityEnqueueTime));
      Assert.Equal(OracleQueueSortOrder.EnqueueTimePriority, IdentifierHelper.ParseSortOrder("enqueue_time, priority"));
      Assert.Equal("ALL", IdentifierHelper.FormatQueueOperation(OracleQueuePrivilege.All));
      Assert.Equal("DEQUEUE_ANY", IdentifierHelper.FormatPrivilege(OracleQueueSystemPrivilege.Dequeue));
      Assert.Equal(OracleQueueCompatible.Oracle100, IdentifierHelper.ParseApiVersion("10.0.0"));
    }

    [Fact]
    public void QueueTableOptionsNormalizeThePayloadTypeAndSerializeThroughTheirConstructor()
    {
      OracleQueueTableOptions options = new OracleQueueTableOptions { PayloadTypeName = "scott.\"Msg\"", SortList = OracleQueueSortOrder.Priority, MultipleConsumers = true, Comment = "c" };
      Assert.Equal("SCOTT.\"Msg\"", options.PayloadTypeName);
      InstanceDescriptor descriptor = (InstanceDescriptor)TypeDescriptor.GetConverter(options).ConvertTo(options, typeof(InstanceDescriptor));
      Assert.Equal(options, descriptor.Invoke());
      // An agent shown by its name alone is saved as a call to its constructor with the name.
      descriptor = (InstanceDescriptor)new NameTypeConverter().ConvertTo(new OracleQueueAgent("APP1"), typeof(InstanceDescriptor));
      Assert.Equal(new OracleQueueAgent("APP1"), descriptor.Invoke());
    }
  }
}
