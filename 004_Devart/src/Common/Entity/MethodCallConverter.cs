/*
 * Declares a resettable SQL command writer, a factory that begins one per connection, and
 * fragments that write themselves through a generator.
 */
namespace Devart.Common.Entity
{
  internal interface ISqlWriter
  {
    void Append(EntityDbCommand command);

    void Reset();
  }

  internal interface IWriterFactory : ISqlWriter
  {
    ISqlWriter Begin(DbConnectionBase connection);
  }

  internal interface SqlFragment
  {
    void WriteTo(IndentingWriter writer, SqlGenerator generator);
  }
}
