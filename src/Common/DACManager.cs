/*
 * DACManager keeps no state. Each public method resolves a Database by connection-string name,
 * builds a text command and shapes the result into a bool, a DataSet, its first table, first-row
 * strings or an int. ExecuteNonQueryWithReturnID and GetRowsCount go through the private Scalar,
 * whose DBNull-to-null mapping lets their int conversions yield 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Common.Business.Components;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Common.Business.Data
{
    /// <summary>
    /// Runs the DACs' SQL text on the database of the given connection name. Failures are
    /// logged to "DACManager.txt" with the SQL and rethrown to the DAC.
    /// </summary>
    public class DACManager
    {
        public bool ExecuteNonQuery(string sql, string conn)
        {
            try
            {
                Database db = DatabaseFactory.CreateDatabase(conn);
                using (DbCommand dbCommand = db.GetSqlStringCommand(sql))
                {
                    // Returns true only when at least one row is affected, so an UPDATE that
                    // matches nothing returns false; errors are rethrown, never turned into false.
                    return db.ExecuteNonQuery(dbCommand) > 0;
                }
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("DACManager.txt", ex, sql);
                throw;
            }
        }

        public void NonReturnQuery(string sql, string conn)
        {
            // The affected-row result is discarded; failures are still logged and propagate from
            // ExecuteNonQuery.
            ExecuteNonQuery(sql, conn);
        }

        public DataSet RetrieveDataSet(string sql, string conn)
        {
            try
            {
                Database db = DatabaseFactory.CreateDatabase(conn);
                using (DbCommand dbCommand = db.GetSqlStringCommand(sql))
                {
                    return db.ExecuteDataSet(dbCommand);
                }
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("DACManager.txt", ex, sql);
                throw;
            }
        }

        public DataTable RetrieveDataRecords(string sql, string conn)
        {
            // Only the first result set is returned; SQL that produces no result set makes
            // Tables[0] throw IndexOutOfRangeException.
            return RetrieveDataSet(sql, conn).Tables[0];
        }

        /// <summary>
        /// The first row's values as text, in column order; empty when there is no row.
        /// </summary>
        public List<string> getColumnData(string sql, string conn)
        {
            List<string> values = new List<string>();
            try
            {
                Database db = DatabaseFactory.CreateDatabase(conn);
                using (DbCommand dbCommand = db.GetSqlStringCommand(sql))
                using (IDataReader dr = db.ExecuteReader(dbCommand))
                {
                    if (dr.Read())
                    {
                        for (int i = 0; i < dr.FieldCount; i++)
                        {
                            // Convert.ToString turns DBNull into "", so a NULL column and an empty
                            // string look the same.
                            values.Add(Convert.ToString(dr.GetValue(i)));
                        }
                    }
                }
                return values;
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("DACManager.txt", ex, sql);
                throw;
            }
        }

        /// <summary>
        /// Runs the batch followed by SELECT SCOPE_IDENTITY() and returns the first value that
        /// comes back, 0 when it is null.
        /// </summary>
        public int ExecuteNonQueryWithReturnID(string sql, string conn)
        {
            // Example: "INSERT INTO t (a) VALUES (1)" becomes "INSERT INTO t (a) VALUES (1) SELECT
            // SCOPE_IDENTITY()", which returns the new identity. If the batch itself returns a
            // result set first, that set's first value comes back instead.
            return Convert.ToInt32(Scalar(sql + " SELECT SCOPE_IDENTITY()", conn));
        }

        /// <summary>
        /// True when no row of the table holds the value in that column.
        /// </summary>
        public bool checkUniqueRecord(string conn, string table, string column, string value)
        {
            try
            {
                Database db = DatabaseFactory.CreateDatabase(conn);
                using (DbCommand dbCommand = db.GetSqlStringCommand("SELECT COUNT(1) FROM " + table + " WHERE " + column + " = @value"))
                {
                    // Only the value is bound as a parameter; table and column go into the SQL
                    // text as given, so they must be valid names.
                    db.AddInParameter(dbCommand, "@value", DbType.String, value);
                    // A count of 0 gives true; any match, duplicates included, gives false.
                    return Convert.ToInt32(db.ExecuteScalar(dbCommand)) == 0;
                }
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("DACManager.txt", ex);
                throw;
            }
        }

        public int GetRowsCount(string sql, string conn)
        {
            // A NULL result becomes 0 through Scalar; a non-numeric first value makes
            // Convert.ToInt32 throw.
            return Convert.ToInt32(Scalar(sql, conn));
        }

        private object Scalar(string sql, string conn)
        {
            try
            {
                Database db = DatabaseFactory.CreateDatabase(conn);
                using (DbCommand dbCommand = db.GetSqlStringCommand(sql))
                {
                    object value = db.ExecuteScalar(dbCommand);
                    // DBNull is mapped to null because Convert.ToInt32(DBNull.Value) throws
                    // InvalidCastException, while Convert.ToInt32(null) returns 0.
                    return value == DBNull.Value ? null : value;
                }
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("DACManager.txt", ex, sql);
                throw;
            }
        }
    }
}
