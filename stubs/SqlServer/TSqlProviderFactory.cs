// Stand-in for SQL Server's ADO.NET provider: registered in App.config's DbProviderFactories and
// named as providerName of the connection strings. Connections, parameters and readers are
// MySqlConnector's, against MariaDB; each command rewrites its T-SQL just before it runs.
using System.Data;
using System.Data.Common;
using MySqlConnector;

namespace SqlServerStandIn
{
    /// <summary>
    /// Unlike SqlClientFactory, this factory leaves CreateCommandBuilder,
    /// CreateConnectionStringBuilder and CreateDataSourceEnumerator to DbProviderFactory, which
    /// returns null for them.
    /// </summary>
    public sealed class TSqlProviderFactory : DbProviderFactory
    {
        public static readonly TSqlProviderFactory Instance = new TSqlProviderFactory();

        public override DbCommand CreateCommand()
        {
            return new TSqlCommand();
        }

        public override DbConnection CreateConnection()
        {
            return new MySqlConnection();
        }

        public override DbParameter CreateParameter()
        {
            return new MySqlParameter();
        }

        public override DbDataAdapter CreateDataAdapter()
        {
            return new TSqlDataAdapter();
        }
    }

    public sealed class TSqlDataAdapter : DbDataAdapter
    {
    }

    public sealed class TSqlCommand : DbCommand
    {
        private readonly MySqlCommand inner = new MySqlCommand();

        public override string CommandText { get; set; }

        public override int CommandTimeout
        {
            get { return inner.CommandTimeout; }
            set { inner.CommandTimeout = value; }
        }

        public override CommandType CommandType
        {
            get { return inner.CommandType; }
            set { inner.CommandType = value; }
        }

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource
        {
            get { return inner.UpdatedRowSource; }
            set { inner.UpdatedRowSource = value; }
        }

        protected override DbConnection DbConnection
        {
            get { return inner.Connection; }
            set { inner.Connection = (MySqlConnection)value; }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return inner.Parameters; }
        }

        protected override DbTransaction DbTransaction
        {
            get { return inner.Transaction; }
            set { inner.Transaction = (MySqlTransaction)value; }
        }

        public override void Cancel()
        {
            inner.Cancel();
        }

        /// <summary>
        /// Prepare does nothing here, whereas SqlCommand.Prepare prepares the statement on the
        /// server.
        /// </summary>
        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter()
        {
            return inner.CreateParameter();
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            // The rewrite is what runs, while CommandText keeps returning the T-SQL as set.
            inner.CommandText = TSqlRewriter.Rewrite(CommandText);
            return inner.ExecuteReader(behavior);
        }

        public override int ExecuteNonQuery()
        {
            inner.CommandText = TSqlRewriter.Rewrite(CommandText);
            return inner.ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            inner.CommandText = TSqlRewriter.Rewrite(CommandText);
            return inner.ExecuteScalar();
        }
    }
}
