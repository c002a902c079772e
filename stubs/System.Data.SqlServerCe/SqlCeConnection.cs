// Stand-in for SQL Server Compact (embedded database engine): keeps the connection settings, has no engine.
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// A connection to a SQL Server Compact file. It keeps its connection string and open state;
    /// there is no database engine behind it, so commands and transactions are not supported.
    /// </summary>
    public class SqlCeConnection : DbConnection
    {
        ConnectionState _state = ConnectionState.Closed;

        public SqlCeConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString { get; set; }

        public override string DataSource
        {
            get { return new SqlCeConnectionStringBuilder() { ConnectionString = ConnectionString }.DataSource; }
        }

        public override string Database
        {
            get { return DataSource; }
        }

        public override string ServerVersion
        {
            get { throw new NotSupportedException("No SQL Server Compact engine in this stand-in."); }
        }

        public override ConnectionState State
        {
            get { return _state; }
        }

        public override void Open()
        {
            _state = ConnectionState.Open;
        }

        public override void Close()
        {
            _state = ConnectionState.Closed;
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException("No SQL Server Compact engine in this stand-in.");
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            throw new NotSupportedException("No SQL Server Compact engine in this stand-in.");
        }

        protected override DbCommand CreateDbCommand()
        {
            throw new NotSupportedException("No SQL Server Compact engine in this stand-in.");
        }
    }
}
