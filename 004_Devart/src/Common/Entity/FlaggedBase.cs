/*
 * Abstract base holding a single boolean flag, exposed as IsEnabled and cleared to false by the
 * constructor.
 */
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;

namespace Devart.Common.Entity
{
  internal abstract class FlaggedBase
  {
    private bool enabled;

    public FlaggedBase()
    {
      IsEnabled = false;
    }

    public bool IsEnabled
    {
      get { return enabled; }
      set { enabled = value; }
    }
  }
}
