using System;
using System.Collections;
using Microsoft.ReportingServices.DataProcessing;

namespace Devart.Data.ReportingServices
{

    /// <summary>
    /// Base of the wrappers that show a provider object to the Report Server through the data
    /// processing interfaces. Disposing the wrapper disposes the provider object.
    /// </summary>
    public abstract class BaseDataWrapper : IDisposable
    {
        private readonly object underlyingObject;

        protected internal BaseDataWrapper(object underlying)
        {
            if (underlying == null)
                throw new ArgumentNullException("underlying");
            this.underlyingObject = underlying;
        }

        protected internal object UnderlyingObject
        {
            get { return underlyingObject; }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            IDisposable disposable = underlyingObject as IDisposable;
            if (disposing && disposable != null)
                disposable.Dispose();
        }
    }

    internal partial class MultiValueParameterWrapper
    {
        private object[] values;
    }

    /// <summary>
    /// The parameters of a report query as the designer and server see them before a command runs.
    /// </summary>
    internal sealed class ParameterCollection : IDataParameterCollection
    {
        private readonly ArrayList parameters = new ArrayList();

        public int Add(IDataParameter parameter)
        {
            return parameters.Add(parameter);
        }

        public IEnumerator GetEnumerator()
        {
            return parameters.GetEnumerator();
        }
    }

    /// <summary>
    /// The provider command's parameter collection. The server adds parameters made by the
    /// command's CreateParameter, so each one carries a provider parameter.
    /// </summary>
    internal class ParameterCollectionWrapper : BaseDataWrapper, IDataParameterCollection
    {
        protected internal ParameterCollectionWrapper(System.Data.IDataParameterCollection underlying)
            : base(underlying)
        {
        }

        protected internal System.Data.IDataParameterCollection GetUnderlyingCollection()
        {
            return (System.Data.IDataParameterCollection)UnderlyingObject;
        }

        public virtual int Add(IDataParameter parameter)
        {
            return GetUnderlyingCollection().Add(((DataParameterWrapper)parameter).GetUnderlyingParameter());
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetNonIEnumerableEnumerator();
        }

        public ParameterEnumerator GetNonIEnumerableEnumerator()
        {
            return new ParameterEnumerator(GetUnderlyingCollection().GetEnumerator());
        }

        /// <summary>
        /// Walks the provider parameters, handing each out wrapped.
        /// </summary>
        internal sealed class ParameterEnumerator : IEnumerator
        {
            private readonly IEnumerator underlying;

            internal ParameterEnumerator(IEnumerator underlying)
            {
                this.underlying = underlying;
            }

            public DataParameterWrapper Entry
            {
                get { return new DataParameterWrapper((System.Data.IDataParameter)underlying.Current); }
            }

            object IEnumerator.Current
            {
                get { return Entry; }
            }

            public bool MoveNext()
            {
                return underlying.MoveNext();
            }

            public void Reset()
            {
                underlying.Reset();
            }
        }
    }

    /// <summary>
    /// Hands the rows of a provider data reader to the Report Server.
    /// </summary>
    internal class DataReaderWrapper : BaseDataWrapper, IDataReader
    {
        protected internal DataReaderWrapper(System.Data.IDataReader underlying)
            : base(underlying)
        {
        }

        protected System.Data.IDataReader GetUnderlyingReader()
        {
            return (System.Data.IDataReader)UnderlyingObject;
        }

        public int FieldCount
        {
            get { return GetUnderlyingReader().FieldCount; }
        }

        public string GetName(int fieldIndex)
        {
            return GetUnderlyingReader().GetName(fieldIndex);
        }

        public int GetOrdinal(string fieldName)
        {
            return GetUnderlyingReader().GetOrdinal(fieldName);
        }

        public Type GetFieldType(int fieldIndex)
        {
            return GetUnderlyingReader().GetFieldType(fieldIndex);
        }

        public object GetValue(int fieldIndex)
        {
            return GetUnderlyingReader().GetValue(fieldIndex);
        }

        public bool Read()
        {
            return GetUnderlyingReader().Read();
        }
    }

    /// <summary>
    /// A provider transaction begun for the Report Server; commands take it through their
    /// Transaction property.
    /// </summary>
    internal class TransactionWrapper : BaseDataWrapper, IDbTransaction
    {
        protected internal TransactionWrapper(System.Data.IDbTransaction underlying)
            : base(underlying)
        {
        }

        public System.Data.IDbTransaction UnderlyingTransaction
        {
            get { return (System.Data.IDbTransaction)UnderlyingObject; }
        }

        public void Commit()
        {
            UnderlyingTransaction.Commit();
        }

        public void Rollback()
        {
            UnderlyingTransaction.Rollback();
        }
    }
}

namespace Devart.Data.ReportingServices
{

    /// <summary>
    /// The connection the Report Server opens through the data extension: it forwards to a provider
    /// connection and gives out command and transaction wrappers. Credentials the server sets go
    /// into the connection string when the connection opens, unless integrated security is on.
    /// </summary>
    public class DbConnectionWrapper : BaseDataWrapper, IDbConnectionExtension
    {
        private string userName;
        private string password;
        private bool integratedSecurity;
        private string configuration;

        protected internal DbConnectionWrapper(System.Data.IDbConnection underlying)
            : base(underlying)
        {
        }

        public System.Data.IDbConnection GetUnderlyingConnection()
        {
            return (System.Data.IDbConnection)UnderlyingObject;
        }

        public virtual string LocalizedName
        {
            get { return GetUnderlyingConnection().GetType().Name; }
        }

        /// <summary>
        /// The extension's Configuration element from the server's configuration file.
        /// </summary>
        protected string Configuration
        {
            get { return configuration; }
        }

        public virtual void SetConfiguration(string configuration)
        {
            this.configuration = configuration;
        }

        public string ConnectionString
        {
            get { return GetUnderlyingConnection().ConnectionString; }
            set { GetUnderlyingConnection().ConnectionString = value; }
        }

        public int ConnectionTimeout
        {
            get { return GetUnderlyingConnection().ConnectionTimeout; }
        }

        public bool IntegratedSecurity
        {
            get { return integratedSecurity; }
            set { integratedSecurity = value; }
        }

        public string UserName
        {
            set { userName = value; }
        }

        public string Password
        {
            set { password = value; }
        }

        public virtual void Open()
        {
            System.Data.IDbConnection connection = GetUnderlyingConnection();
            if (!integratedSecurity && !string.IsNullOrEmpty(userName))
            {
                System.Data.Common.DbConnectionStringBuilder builder = new System.Data.Common.DbConnectionStringBuilder();
                builder.ConnectionString = connection.ConnectionString;
                builder["User Id"] = userName;
                builder["Password"] = password;
                connection.ConnectionString = builder.ConnectionString;
            }
            connection.Open();
        }

        public void Close()
        {
            GetUnderlyingConnection().Close();
        }

        public virtual IDbCommand CreateCommand()
        {
            return new DbCommandAnalyzer(GetUnderlyingConnection().CreateCommand());
        }

        public IDbTransaction BeginTransaction()
        {
            return new TransactionWrapper(GetUnderlyingConnection().BeginTransaction());
        }
    }
}
