using System;
using System.Drawing.Design;
using System.Runtime.Serialization;

namespace Devart.Data
{
    /// <summary>
    /// Toolbox entry that always creates DataComponent; the serialization constructor restores the
    /// saved state through Deserialize.
    /// </summary>
    [Serializable]
    internal class DataToolboxItem : ToolboxItem
    {
        public DataToolboxItem()
            : base(typeof(DataComponent))
        {
        }

        public DataToolboxItem(SerializationInfo info, StreamingContext context)
            : base(typeof(DataComponent))
        {
            Deserialize(info, context);
        }
    }
}
