/*
 * Declares two attributes that each store one string given to the constructor and expose it
 * read-only through Value, a key string for NameTextAttribute and a description for
 * DisplayTextAttribute.
 */
using System;

namespace Devart.Common
{
  internal class NameTextAttribute : Attribute
  {
    #region Fields

    private string contextKeystring;

    #endregion

    #region .ctor

    public NameTextAttribute(string contextKeystring)
    {
      this.contextKeystring = contextKeystring;
    }

    #endregion

    #region Properties & Fields

    public string Value
    {
      get { return this.contextKeystring; }
    }

    #endregion
  }

  internal class DisplayTextAttribute : Attribute
  {
    #region Fields

    private string description;

    #endregion

    #region .ctor

    public DisplayTextAttribute(string description)
    {
      this.description = description;
    }

    #endregion

    #region Properties & Fields

    public string Value
    {
      get { return this.description; }
    }

    #endregion
  }
}
