using System;
using System.Drawing.Design;
using System.Runtime.Serialization;

namespace Devart.Common.Addin
{
  #region DataLinkToolboxItem
  [Serializable]
  internal class DataLinkToolboxItem : ToolboxItem {
    public DataLinkToolboxItem()
      : base(typeof(global::Devart.Data.DataLink)) { }

    /// <summary>
    /// The deserialization constructor first binds to DataLink, then restores the saved state over
    /// it.
    /// </summary>
    public DataLinkToolboxItem(SerializationInfo info, StreamingContext context)
      : base(typeof(global::Devart.Data.DataLink)) {
      Deserialize(info, context);
    }
  }
  #endregion
}
