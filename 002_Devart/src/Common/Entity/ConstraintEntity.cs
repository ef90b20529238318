/*
 * Describes a constraint as a named string list with a table name, a column list and two
 * DeleteRule values. Instances come from the static Create factory because the constructor is
 * protected. The class also acts as an INamedReference: the interface's name, schema name and
 * object name map onto its own name, title and caption fields. Reads and writes through either
 * path therefore touch the same storage.
 */
namespace Devart.Common.Entity
{
    using System;
    using System.Collections.Generic;
    
    internal class ConstraintEntity : StringListBase, INamedReference
    {
        protected ConstraintEntity()
            : base()
        {
        }
        
        #region Factory constructor
        
        /// <summary>
        /// Obsolete raises a compiler warning on direct calls but still returns a new instance, and
        /// its inherited item list starts empty.
        /// </summary>
        [Obsolete("Do not use this constructor explicitly. Use DbObjectFactory for creating an instance of this class.")]
        public static ConstraintEntity Create()
        {
            return new ConstraintEntity();
        }

        #endregion
        #region Properties
        
        private string table;

        public string GetTable()
        {
            return table;
        }

        public void SetTable(string value)
        {
            table = value;
        }
        
        /// <summary>
        /// Starts null, unlike the inherited item list. SetColumns stores the caller's list
        /// reference, so later changes to that list show up here.
        /// </summary>
        private List<string> columnList;

        public List<string> GetColumns()
        {
            return columnList;
        }

        public void SetColumns(List<string> value)
        {
            columnList = value;
        }
        
        private DeleteRule localKey;

        public DeleteRule GetLocalKey()
        {
            return localKey;
        }

        public void SetLocalKey(DeleteRule value)
        {
            localKey = value;
        }
        
        private DeleteRule remoteKey;

        public DeleteRule GetRemoteKey()
        {
            return remoteKey;
        }

        public void SetRemoteKey(DeleteRule value)
        {
            remoteKey = value;
        }
        
        private string name;

        public string GetName()
        {
            return name;
        }

        public void SetName(string value)
        {
            name = value;
        }
        
        private string title;

        public string GetTitle()
        {
            return title;
        }

        public void SetTitle(string value)
        {
            title = value;
        }
        
        private string caption;

        public string GetCaption()
        {
            return caption;
        }

        public void SetCaption(string value)
        {
            caption = value;
        }
        
        #endregion
        string INamedReference.GetName()
        {
            return this.GetName();
        }
        
        /// <summary>
        /// Schema name maps to title, so setting it through the interface overwrites whatever
        /// SetTitle stored.
        /// </summary>
        string INamedReference.GetSchemaName()
        {
            return this.GetTitle();
        }
        
        void INamedReference.SetSchemaName(string value)
        {
            this.SetTitle(value);
        }
        
        string INamedReference.GetObjectName()
        {
            return this.GetCaption();
        }
        
        void INamedReference.SetObjectName(string value)
        {
            this.SetCaption(value);
        }
    }
}
