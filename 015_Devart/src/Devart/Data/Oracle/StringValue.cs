/*
 * Provides a base for a connection-bound object whose derived classes implement closing,
 * resetting, binding, executing and fetching through the abstract members declared here. The
 * constructor captures the connection and the converter it returns, and both stay fixed for the
 * object's life. This class writes only position, isPrepared and rowCount, through its setters, so
 * the other protected fields are left for derived classes. Dispose calls Close unless
 * SkipNextDispose was called first.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace Devart.Data.Oracle
{
    internal abstract class StringValue : IDisposable
    {
        private readonly IConnectionInfo connection;
        private readonly OracleValueConverter2 converter;
        /// <summary>
        /// One-shot flag: set by SkipNextDispose and cleared by the next Dispose, which then skips
        /// Close.
        /// </summary>
        private bool skipDispose;
        private string commandText;
        /// <summary>
        /// Never assigned in this class; stays null until a derived class sets it, so
        /// GetColumnInfos, GetBuffer and GetLookupTable can return null.
        /// </summary>
        protected BindParameterInfo[] columnInfos;
        protected byte[] buffer;
        protected Hashtable lookupTable;
        protected bool isPrepared;
        protected bool isStreaming;
        protected string currentName;
        protected bool isCompleted;
        protected int position;
        protected int rowCount;

        #region factory methods
        public abstract void Close();
        public abstract void Reset();
        public abstract void BindParameters(BindParameterInfo[] parameters, byte[] data, Hashtable table);
        public abstract void StoreBindings(BindParameterInfo[] parameters, byte[] data, Hashtable table);
        public abstract BindParameterInfo[] GetColumns();
        public abstract bool ExecuteStatement(int iterations, BindModes mode);
        public abstract bool FetchRows(int rowCount);
        public abstract void AdjustErrorOffset(OracleException error);
        public abstract bool HasNoCursor();
        public abstract int GetUpdateCount();
        public abstract int GetFetchSize();
        public abstract void SetFetchSize(int value);
        public abstract RowDescriptor GetState();
        public abstract BindKind GetStatementKind();
        public abstract ResultSetInfo GetServerFunction();
        public abstract int GetLastRowId();
        public abstract string GetServerVersionText();
        #endregion

        #region constructors
        protected StringValue(IConnectionInfo connection)
        {
            this.connection = connection;
            // Called only here; GetSession returns this captured converter rather than asking the
            // connection again. A null connection fails on this line with NullReferenceException.
            converter = connection.GetConverter();
            isStreaming = false;
            currentName = null;
        }
        #endregion 

        #region public methods
        /// <summary>
        /// Calling this twice before Dispose still skips only one Dispose, because the flag is a
        /// bool, not a counter.
        /// </summary>
        public void SkipNextDispose()
        {
            skipDispose = true;
        }

        /// <summary>
        /// Performs the tasks associated with freeing, releasing, or resetting resources.
        /// </summary>
        public void Dispose()
        {
            if (skipDispose)
            {
                // Clearing the flag makes the following Dispose close: with SkipNextDispose,
                // Dispose, Dispose, Close runs once, on the second Dispose.
                skipDispose = false;
            }
            else
            {
                // This class keeps no closed flag, so each unskipped Dispose calls Close again.
                this.Close();
            }
        }
        #endregion 

        #region public propeties
        /// <summary>
        /// Sets the command text.
        /// </summary>
        public virtual void SetCommandText(string value)
        {
            // Only stored here; overrides can act on the new text, and GetCommandText returns
            // whatever was last set.
            commandText = value;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the <see cref="IConnectionInfo"/> object that represents the connection.
        /// </summary>
        [SpecialName]
        public IConnectionInfo GetConnection()
        {
            return connection;
        }

        /// <summary>
        /// Gets an <see cref="OracleValueConverter2"/> object that represents the provider.
        /// </summary>
        [SpecialName]
        public OracleValueConverter2 GetSession()
        {
            return converter;
        }

        /// <summary>
        /// Gets the command text.
        /// </summary>
        /// <value>
        /// A <see cref="System.String"/> value.
        /// </value>
        [SpecialName]
        public string GetCommandText()
        {
            return commandText;
        }

        [SpecialName]
        public virtual long[] GetBatchCounts()
        {
            // Null by default, not an empty array; counts come only from overrides.
            return null;
        }

        [SpecialName]
        internal bool IsStreaming()
        {
            return isStreaming;
        }
        
        [SpecialName]
        internal string GetCurrentName()
        {
            return currentName;
        }

        [SpecialName]
        public int GetPosition()
        {
            return position;
        }

        [SpecialName]
        public void SetPosition(int value)
        {
            // No range check; any int, including negatives, is stored as given.
            position = value;
        }

        [SpecialName]
        public BindParameterInfo[] GetColumnInfos()
        {
            // Returns the field's array itself, so changes made by a caller are seen by this
            // object too.
            return columnInfos;
        }

        [SpecialName]
        public byte[] GetBuffer()
        {
            return buffer;
        }

        [SpecialName]
        public Hashtable GetLookupTable()
        {
            return lookupTable;
        }

        [SpecialName]
        public bool IsCompleted()
        {
            return isCompleted;
        }

        [SpecialName]
        public bool IsPrepared()
        {
            return isPrepared;
        }

        [SpecialName]
        public void SetPrepared(bool value)
        {
            isPrepared = value;
        }

        [SpecialName]
        public int GetRowCount()
        {
            return rowCount;
        }

        [SpecialName]
        public void SetRowCount(int value)
        {
            rowCount = value;
        }

        [SpecialName]
        public virtual StringValue[] GetImplicitResults()
        {
            // Null rather than an empty array means no implicit results unless an override returns
            // some; callers have to check for null.
            StringValue[] ja0 = null;
            return ja0;
        }

        #endregion

    }
}
