/*
 * Lists Oracle Text index types, with None = 0 as the unset value.
 */
using System.Data.Entity.Infrastructure;
using Devart.Data.Oracle.Entity.Configuration;

namespace Devart.Data.Oracle.Entity.Migrations
{
  public enum CtxIndexType
  {
    None,
    Context,
    CtxCat,
    CtxRule
  }
}
