using System;

namespace Devart.Data.Oracle
{
  /// <summary>A stored procedure's arguments could not be described (a record type the server did not name, an undescribed collection).</summary>
  internal class DescribeException : InvalidOperationException
  {
    public DescribeException(string message) : base(message)
    {
    }
  }
}
