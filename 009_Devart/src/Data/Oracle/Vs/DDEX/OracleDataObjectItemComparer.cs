/*
 * Oracle comparer for data object identifiers. It stores the connection it is given, but each
 * comparison is handed to the base comparer with the same arguments.
 */
using Microsoft.VisualStudio.Data;
using System.Data.Common;

namespace Devart.Data.Oracle.Vs.DDEX
{
	internal class OracleDataObjectItemComparer : DataObjectItemComparer
  {
    private DataConnection m_connection;

    public OracleDataObjectItemComparer(DataConnection connection)
    {
      this.m_connection = connection;
    }

    public override int Compare(string typeName, object[] identifier, int identifierPart, object value)
    {
      return base.Compare(typeName, identifier, identifierPart, value);
    }
  }
}
