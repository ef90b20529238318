/*
 * Adapts an ADO.NET IDbCommand to the Reporting Services IDbCommand. It forwards text, timeout and
 * type to the wrapped command and wraps its parameters, transaction and readers. The parameter
 * collection wrapper is created lazily and cached until Dispose. GetInputParameters asks the
 * provider for a stored procedure's inputs and then puts the caller's parameter list back.
 * SaveState and RestoreState work as a pair to capture and later reapply the command text and
 * parameters.
 */
using System;
using System.Collections;
using Microsoft.ReportingServices.DataProcessing;

namespace Devart.Data.ReportingServices
{

    /// <summary>
    /// Provides functionality for command to connection.
    /// </summary>
    internal class DbCommandWrapper :
      BaseDataWrapper, IDbCommand 
    {

        protected internal DbCommandWrapper(System.Data.IDbCommand @underlying) 
          : base(@underlying)
    {
    }

    public virtual void Cancel() 
    {
      // Cancel goes through only when a connection is attached and its state is neither Closed nor
      // Broken. In any other case the call does nothing.
      if (this.GetUnderlyingCommand() != null && this.GetUnderlyingCommand().Connection != null && 
        this.GetUnderlyingCommand().Connection.State != System.Data.ConnectionState.Closed && 
        this.GetUnderlyingCommand().Connection.State != System.Data.ConnectionState.Broken) 
      {
        this.GetUnderlyingCommand().Cancel();
      }
    }

    protected System.Data.CommandBehavior ConvertBehavior(CommandBehavior commandBehavior) 
    {
      // SingleResult becomes Default. Any other value is cast by its number, so it keeps its
      // meaning only where the two enums share that value.
      if (CommandBehavior.SingleResult == commandBehavior) 
      {
        return System.Data.CommandBehavior.Default;
      }
      return (System.Data.CommandBehavior)commandBehavior;
    }

    #region IDbCommand Members

    string IDbCommand.CommandText
    {
        get
        {
            return this.GetUnderlyingCommand().CommandText;
        }
        set
        {
            this.GetUnderlyingCommand().CommandText = value;
        }
    }

    int IDbCommand.CommandTimeout
    {
        get
        {
            return GetUnderlyingCommand().CommandTimeout;
        }
        set
        {
            GetUnderlyingCommand().CommandTimeout = value;
        }
    }

    CommandType IDbCommand.CommandType
    {
        get
        {
            // Both directions are numeric casts between the Reporting Services and ADO.NET
            // CommandType enums.
            return (CommandType)this.GetUnderlyingCommand().CommandType;
        }
        set
        {
            this.GetUnderlyingCommand().CommandType = (System.Data.CommandType)value;
        }
    }

    public virtual IDataParameter CreateParameter() 
    {
      return new DataParameterWrapper(this.GetUnderlyingCommand().CreateParameter());
    }

    ParameterCollectionWrapper parameterCollectionWrapper = null;

    IDataParameterCollection IDbCommand.Parameters
    {
        get
        {
            // The same wrapper is returned on every read until Dispose clears it. SaveState reads
            // this cached field directly.
            if (this.parameterCollectionWrapper == null)
                parameterCollectionWrapper = CreateParameterCollection();
            return this.parameterCollectionWrapper;
        }
    }

    TransactionWrapper transactionWrapper;

    IDbTransaction IDbCommand.Transaction
    {
        get
        {
            return transactionWrapper;
        }
        set
        {
            // Null clears the wrapped command's transaction. A transaction that is not a
            // TransactionWrapper throws InvalidCastException here.
            transactionWrapper = (TransactionWrapper) value;
            GetUnderlyingCommand().Transaction = transactionWrapper == null ? null : transactionWrapper.UnderlyingTransaction;
        }
    }

    protected virtual ParameterCollectionWrapper CreateParameterCollection()
    {
        return new ParameterCollectionWrapper(GetUnderlyingCommand().Parameters);
    }   

    protected override void Dispose(bool disposing)
    {
        // Drops only the cached wrappers; base.Dispose handles the wrapped object.
        transactionWrapper = null;
        parameterCollectionWrapper = null;
        base.Dispose (disposing);
    }

    public virtual IDataReader ExecuteReader(CommandBehavior commandBehavior) 
    {
      return new DataReaderWrapper(GetUnderlyingCommand().ExecuteReader(this.ConvertBehavior(commandBehavior)));
    }

    public System.Data.IDbCommand GetUnderlyingCommand()
    {
      return ((System.Data.IDbCommand)this.UnderlyingObject);
    }

    #endregion

        /// <summary>
        /// Returns null for commands that are not stored procedures. Otherwise it copies the
        /// current parameters aside and clears the collection. Any parameters that appear after
        /// CommandText is reassigned are read, and the copied parameters are put back before
        /// returning.
        /// </summary>
        protected virtual ArrayList GetInputParameters()
        {
            if (System.Data.CommandType.StoredProcedure != GetUnderlyingCommand().CommandType)
                return null;
            ArrayList parametersList = new ArrayList();
            ArrayList notInputParams = new ArrayList(GetUnderlyingCommand().Parameters.Count);
            foreach (System.Data.IDataParameter parameter in GetUnderlyingCommand().Parameters)
                notInputParams.Add(parameter);
            GetUnderlyingCommand().Parameters.Clear();
            string commandText = GetUnderlyingCommand().CommandText;
            // For a bracketed name such as '[p]', the text is set to 'p' and then back to '[p]'.
            // Unbracketed text is never reassigned, and the collection was just cleared, so the
            // loop below finds parameters only if the provider fills the collection when the text
            // is assigned.
            if (commandText.Length >= 2 && commandText[0] == '[' && commandText[commandText.Length - 1] == ']')
                GetUnderlyingCommand().CommandText = commandText.Substring(1, commandText.Length - 2);
            if (GetUnderlyingCommand().CommandText != commandText)
                GetUnderlyingCommand().CommandText = commandText;
            foreach (System.Data.IDataParameter parameter in GetUnderlyingCommand().Parameters)
            {
                if (parameter.Direction == System.Data.ParameterDirection.Input ||
                  parameter.Direction == System.Data.ParameterDirection.InputOutput)
                    parametersList.Add(parameter);
            }
            // Removes the parameters the provider supplied so that the command again holds exactly
            // the list copied at the start.
            GetUnderlyingCommand().Parameters.Clear();
            foreach (System.Data.IDataParameter parameter in notInputParams)
            {
                GetUnderlyingCommand().Parameters.Add(parameter);
            }
            return parametersList;
        }

        /// <summary>
        /// Undoes changes made after SaveState. When length is 0, parametersList may be null and
        /// the command is simply left with no parameters.
        /// </summary>
        protected internal virtual void RestoreState(ArrayList parametersList, int length, string commandText)
        {
            System.Data.IDbCommand dbCommand = GetUnderlyingCommand();
            dbCommand.CommandText = commandText;
            dbCommand.Parameters.Clear();
            if (length != 0)
                foreach (DataParameterWrapper parameter in parametersList)
                    dbCommand.Parameters.Add(parameter.GetUnderlyingParameter());
        }

        protected internal virtual void SaveState(out ArrayList parametersList, out int length, out string commandText)
        {
            System.Data.IDbCommand dbCommand = GetUnderlyingCommand();
            // A null Parameters collection counts as zero. A count of zero sends back a null list
            // with no enumeration.
            length = dbCommand.Parameters == null ? 0 : dbCommand.Parameters.Count;
            commandText = string.Copy(dbCommand.CommandText);
            if (length == 0)
            {
                parametersList = null;
                return;
            }
            parametersList = new ArrayList(length);
            // Walks the cached wrapper, not the raw collection, so the saved entries are
            // DataParameterWrapper objects, which is the type RestoreState casts to.
            ParameterCollectionWrapper.ParameterEnumerator enumerator = this.parameterCollectionWrapper.GetNonIEnumerableEnumerator();
            while (enumerator.MoveNext())
            {
                DataParameterWrapper parameter = enumerator.Entry;
                parametersList.Add(parameter);
            }
        }
    }
}
