/*
 * Reads and updates rows of the MIDENO_BroadcastEvent table through an Enterprise Library Database
 * created from the shared connection name. SelectBroadcastFile fetches one file whose event and
 * file status are both 0. UpdateFileStatusByFileName writes back a file status and line total,
 * matched by filename.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using Common.Business.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using Business.Entities;

namespace MIDENO.Business.Data
{
    public class BroadcastEventDAC : DataAccessComponent
    {
      
        public BroadcastEvent SelectBroadcastFile()
        {
            // If no row matches, this instance is returned as constructed, with none of the three
            // fields set from the database.
            BroadcastEvent detail = new BroadcastEvent();
            Database db = DatabaseFactory.CreateDatabase(CONNECTION_NAME);
            // TOP 1 without ORDER BY returns any one matching row, not a particular one.
            string sqlCommand = @"SELECT top 1 filename, broadcastType,paramCount FROM MIDENO_BroadcastEvent WHERE eventstatus=0 AND filestatus=0";
            using (DbCommand dbCommand = db.GetSqlStringCommand(sqlCommand))
            {
                using (IDataReader dr = db.ExecuteReader(dbCommand))
                {
                    // The loop runs at most once because the query returns at most one row.
                    while (dr.Read())
                    {
                        detail.filename = GetDataValue<string>(dr, "filename");
                        // The unboxing cast in GetDataValue succeeds only when the column's CLR
                        // type matches the enum's underlying type; paramCount likewise needs a
                        // tinyint column to unbox to Byte.
                        detail.broadcastType = GetDataValue<BroadCastType>(dr, "broadcastType");
                        detail.paramCount = GetDataValue<Byte>(dr, "paramCount");
           
                    }
                }
            }
            return detail;
        }

        public void UpdateFileStatusByFileName(BroadcastEvent detail)
        {
            Database db = DatabaseFactory.CreateDatabase(CONNECTION_NAME);
            // totalNum is set from the @lineNo parameter, and every row with this filename is
            // updated.
            string sqlCommand = @"UPDATE MIDENO_BroadcastEvent SET fileStatus=@fileStatus,totalNum=@lineNo WHERE filename=@fileName";
            using (DbCommand dbCommand = db.GetSqlStringCommand(sqlCommand))
            {
                db.AddInParameter(dbCommand, "@fileStatus", DbType.Byte, detail.fileStatus);
                db.AddInParameter(dbCommand, "@lineNo", DbType.Int32, detail.totalNum);
                db.AddInParameter(dbCommand, "@fileName", DbType.AnsiString, detail.filename);
                db.ExecuteNonQuery(dbCommand);
            }
        }

       
    }
}
