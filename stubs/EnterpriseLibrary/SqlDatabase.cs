// Stand-in for Microsoft.Practices.EnterpriseLibrary.Data.Sql: the database of the
// System.Data.SqlClient provider.
using System.Data.SqlClient;

namespace Microsoft.Practices.EnterpriseLibrary.Data.Sql
{
    public class SqlDatabase : Database
    {
        public SqlDatabase(string connectionString)
            : base(connectionString, SqlClientFactory.Instance)
        {
        }
    }
}
