/*
 * Declares an internal class that has no members of its own.
 */
using Devart.Common;
using EntityDeveloper;

namespace Devart.EntityDeveloper.Vs.Common
{
  using EnvDTE;

  internal class ConfigurationFiles
  {
  }
}
