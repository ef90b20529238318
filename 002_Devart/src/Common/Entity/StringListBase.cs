/*
 * Gives named entities a string list.
 */
namespace Devart.Common.Entity
{
    using System.Collections.Generic;
    
    internal abstract class StringListBase : NamedBase
    {
        private List<string> itemList;
        
        /// <summary>
        /// Starting with an empty list means GetItems never returns null on a new object, though
        /// SetItems can still replace the list with null.
        /// </summary>
        protected StringListBase()
        {
            SetItems(new List<string>());
        }
        #region Properties
        public List<string> GetItems()
        {
            return itemList;
        }

        public void SetItems(List<string> value)
        {
            itemList = value;
        }
        #endregion
    }
}
