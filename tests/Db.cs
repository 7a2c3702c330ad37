using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MIDENO.Business.Data.Tests
{
    /// <summary>
    /// Runs the tests' own set-up and read-back SQL on the "mideno" database.
    /// </summary>
    internal static class Db
    {
        public static void Run(string sql)
        {
            Database db = DatabaseFactory.CreateDatabase("mideno");
            using (DbCommand command = db.GetSqlStringCommand(sql))
            {
                db.ExecuteNonQuery(command);
            }
        }

        public static DataTable Query(string sql)
        {
            Database db = DatabaseFactory.CreateDatabase("mideno");
            using (DbCommand command = db.GetSqlStringCommand(sql))
            {
                return db.ExecuteDataSet(command).Tables[0];
            }
        }
    }
}
