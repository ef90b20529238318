/*
 * Declares a Value() method plus settable Name, ServerName and UseSsl.
 */
namespace VelneNo.Syntax.Parsers
{
  internal interface NamespaceReference
  {
    string Value();

    string Name { get; set; }

    string ServerName { get; set; }

    bool UseSsl { get; set; }
  }
}
