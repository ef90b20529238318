using System;
using System.Drawing.Design;
using System.Runtime.Serialization;

namespace Devart.Data
{
    /// <summary>
    /// Toolbox entry that always creates a DataLink; the serialization constructor restores the
    /// saved state through Deserialize.
    /// </summary>
    [Serializable]
    internal class DataToolboxItem : ToolboxItem
    {
        public DataToolboxItem()
            : base(typeof(DataLink))
        {
        }

        public DataToolboxItem(SerializationInfo info, StreamingContext context)
            : base(typeof(DataLink))
        {
            Deserialize(info, context);
        }
    }
}
