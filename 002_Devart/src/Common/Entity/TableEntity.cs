/*
 * Describes a table: its column entries, an optional index, lists of constraints and sequences,
 * and name, title, caption and description strings. The constructor fills the entries with an
 * empty list and takes the description default from the registry, while index, constraints and
 * sequences stay null until set. Like ConstraintEntity, it implements INamedReference by mapping
 * schema name to title and object name to caption, so both APIs share one set of fields.
 */
namespace Devart.Common.Entity
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    
    internal class TableEntity : EntityBase, INamedReference
    {
        protected TableEntity()
            : base()
        {
            SetEntries(new List<ColumnInfo>());
            // The description default comes from the registry's database script options, so a new
            // table depends on ComponentRegistry being ready when it is constructed.
            SetDescription(ComponentRegistry.DatabaseScript.SchemaOptions.GetDescription());
        }
        
        #region Factory constructor
        
        /// <summary>
        /// Always builds this exact type, so subclasses such as OracleTableEntity have to be
        /// constructed through their own constructors.
        /// </summary>
        [Obsolete("Do not use this constructor explicitly. Use DbObjectFactory for creating an instance of this class.")]
        public static TableEntity Create()
        {
            return new TableEntity();
        }

        #endregion
        #region Properties
        
        private List<ColumnInfo> entries;

        public List<ColumnInfo> GetEntries()
        {
            return entries;
        }

        /// <summary>
        /// Private, so the list object is assigned only in the constructor, and callers change
        /// columns only through the list that GetEntries returns.
        /// </summary>
        private void SetEntries(List<ColumnInfo> value)
        {
            entries = value;
        }
        
        private IndexEntity index;

        public IndexEntity GetIndex()
        {
            return index;
        }

        public void SetIndex(IndexEntity value)
        {
            index = value;
        }
        
        /// <summary>
        /// Starts null, unlike entries, so code that reads constraints or sequences must check for
        /// null before iterating.
        /// </summary>
        private List<ConstraintEntity> constraints;

        public List<ConstraintEntity> GetConstraints()
        {
            return constraints;
        }

        public void SetConstraints(List<ConstraintEntity> value)
        {
            constraints = value;
        }
        
        private List<SequenceEntity> sequences;

        public List<SequenceEntity> GetSequences()
        {
            return sequences;
        }

        public void SetSequences(List<SequenceEntity> value)
        {
            sequences = value;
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
        
        private string description;

        public string GetDescription()
        {
            return description;
        }

        public void SetDescription(string value)
        {
            description = value;
        }
        
        #endregion
        
        string INamedReference.GetName()
        {
            return this.GetName();
        }
        
        /// <summary>
        /// Schema name and title are one field, so a write through either the interface or SetTitle
        /// is visible through both.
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
