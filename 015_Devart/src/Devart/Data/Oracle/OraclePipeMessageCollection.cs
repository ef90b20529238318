using System.Text;
using System.Collections;

namespace Devart.Data.Oracle
{
    /// <summary>
    /// Represents a collection of <see cref="OraclePipeMessage">messages</see> to be sent to or read from the <see cref="OraclePipe"/>.
    /// </summary>    
    public class OraclePipeMessageCollection : CollectionBase
	{
		/// <summary>
        /// Returns the messages of the collection, one per line.
        /// </summary>
        /// <returns>Value containing the messages of the <see cref="OraclePipeMessageCollection"/> in start-to-end order.</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach(OraclePipeMessage m in this)
            {
                // Null entries are skipped, though OnValidate means a null can never be added.
                if (m != null)
                    sb.Append(m.ToString()).Append(System.Environment.NewLine);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Gets or sets the message at the specified index.
        /// </summary>
        public OraclePipeMessage this[int index]
        {
            get { return (OraclePipeMessage)List[index]; }
            set { List[index] = value; }
        }

        /// <summary>
        /// Adds the specified value to the end of the collection.
        /// </summary>
        /// <param name="value">The message to add.</param>
        /// <returns>The index of the added message.</returns>
        public int Add(OraclePipeMessage value)
        {
            return List.Add(value);
        }

        /// <summary>
        /// Gets the index in the collection of the specified value, if it exists; otherwise -1.
        /// </summary>
		/// <param name="value">The value to find.</param>
        /// <returns>The zero-based index of the message, if found; otherwise -1.</returns>
        public int IndexOf(OraclePipeMessage value)
        {
            return List.IndexOf(value);
        }

        /// <summary>
        /// Inserts the specified message into the collection at the specified index.
        /// </summary>
        /// <param name="index">The index position to insert.</param>
        /// <param name="value">The message to insert.</param>
		public void Insert(int index, OraclePipeMessage value)
        {
            List.Insert(index, value);
        }

        /// <summary>
        /// Removes the specified value from the collection.
        /// </summary>
        /// <param name="value">The value to remove.</param>
		public void Remove(OraclePipeMessage value)
        {
            List.Remove(value);
        }

        /// <summary>
        /// Checks for a value in the collection.
        /// </summary>
        /// <param name="value">The value to look for.</param>
        /// <returns><b>true</b> if found; otherwise <b>false</b>.</returns>
		public bool Contains(OraclePipeMessage value)
        {
            return List.Contains(value);
        }

        /// <summary>
        /// Performs additional custom processes when inserting a new value into the collection.
        /// </summary>
        /// <param name="index">The zero-based index at which to value can be inserted.</param>
        /// <param name="value">The value to insert.</param>
        /// <exception cref="System.ArgumentException">value is not an instance of <see cref="OraclePipeMessage"/></exception>
        protected override void OnInsert(int index, object value)
        {
            // This check is repeated after OnValidate, so a non-message insert fails with the
            // argument named "value".
            if (!(value is OraclePipeMessage))
                throw new System.ArgumentException("value must be of type OraclePipeMessage.", "value");
        }

        /// <summary>
        /// Performs additional custom processes when removing a value from the collection.
        /// </summary>
        /// <param name="index">The zero-based index at which to value can be removed.</param>
        /// <param name="value">The value to remove.</param>
        /// <exception cref="System.ArgumentException">value is not an instance of <see cref="OraclePipeMessage"/></exception>
        protected override void OnRemove(int index, object value)
        {
            // Removing uses the same type check, so Remove with a foreign object throws instead of
            // being a no-op.
            if (!(value is OraclePipeMessage))
                throw new System.ArgumentException("value must be of type OraclePipeMessage.", "value");
        }

        /// <summary>
        /// Performs additional custom processes when setting a value in the collection.
        /// </summary>
        /// <param name="index">The zero-based index at which oldValue can be found.</param>
        /// <param name="oldValue">The value to replace with newValue.</param>
        /// <param name="newValue">The new value of the specified oldValue.</param>
        protected override void OnSet(int index, object oldValue, object newValue)
        {
            if (!(newValue is OraclePipeMessage))
                throw new System.ArgumentException("newValue must be of type OraclePipeMessage.", "newValue");
        }

        /// <summary>
        /// Performs additional custom processes when validating a value.
        /// </summary>
        /// <param name="value">The object to validate.</param>
        /// <exception cref="System.ArgumentException">value is not an instance of <see cref="OraclePipeMessage"/></exception>
        protected override void OnValidate(object value)
        {
            // CollectionBase calls this before every insert, remove and set, so the collection
            // only ever holds OraclePipeMessage instances and never null.
            if (!(value is OraclePipeMessage))
                throw new System.ArgumentException("value must be of type OraclePipeMessage.");
        }
	}
}
