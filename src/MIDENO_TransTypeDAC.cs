/*
 * Manages transaction types and their links to departments on the "mideno" database.
 * SelectTransType alone goes through DACManager with a concatenated query. The other query methods
 * use the Enterprise Library Database with named parameters and read rows through GetDataValue.
 * Types are never removed: Delete clears isActive, and the name and list queries filter on it, but
 * SelectByID does not. Department links live in DepartsTrans and are added one pair at a time or
 * cleared per type. Each database method logs failures to transType.txt and then rethrows them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Business.Entities;
using Common.Business.Components;
using Common.Business.Data;

namespace MIDENO.Business.Data
{
    public class MIDENO_TransTypeDAC
    {
        DACManager DACmgt = new DACManager();

        public DataTable SelectTransType(string groupid, string deptid, ApiTypes apiType)
        {
            string strQuery;
            try
            {
                // The enum is written as its integer value, so no caller text reaches this part of
                // the query. The trailing space lets the later fragments be appended directly.
                strQuery = "SELECT tt.ID, tt.tranType FROM TransactionTypes tt WHERE APIType=" + ((int)apiType).ToString() + " AND tt.IsActive=1 ";

                // Users in these groups see only types linked to their own department. Any other
                // group id, null included, sees every active type of the given API type. Replace
                // splices in a join because the WHERE clause is already in place.
                if (groupid == "3" || groupid == "4" || groupid == "8" || groupid == "9" || groupid == "10" || groupid == "11" || groupid == "12")
                {
                    strQuery = strQuery.Replace("TransactionTypes tt", "TransactionTypes tt join departsTrans dt ON tt.ID = dt.TranID");
                    // Int32.Parse throws on a null or non-numeric deptid; the exception is logged
                    // and rethrown, so only a number reaches the SQL.
                    strQuery += "AND dt.DeptID =" + Int32.Parse(deptid).ToString() + " ";
                }

                    strQuery += "ORDER by TranType ASC";
                    DataTable transTypeData = DACmgt.RetrieveDataRecords(strQuery, "mideno");

                    return transTypeData;
               
            }
            catch (Exception ex)
            {
                // Logged and then rethrown, so the caller still sees the failure.
                CommonLogger.LogToFile("transType.txt", ex);
                throw ex;
            }
        }

        public TransType SelectByID(int id)
        {
            TransType retValue = null;
            string strQuery = "SELECT * FROM TransactionTypes WHERE id=@id";

            try
            {
                Database db = DatabaseFactory.CreateDatabase("mideno");
                using (DbCommand dbCommand = db.GetSqlStringCommand(strQuery))
                {
                    db.AddInParameter(dbCommand, "@id", DbType.Int32, id);
                    using (IDataReader dr = db.ExecuteReader(dbCommand))
                    {
                        // Each row read overwrites retValue, so several matches return the last
                        // one and no match returns null. There is no isActive filter, so a
                        // deactivated type is still found by id.
                        while (dr.Read())
                        {
                            retValue = new TransType();
                            retValue.ID = GetDataValue<int>(dr, "ID");
                            retValue.TransCode = GetDataValue<string>(dr, "TranType");
                            retValue.Name = GetDataValue<string>(dr, "TranName");
                            // GetDataValue unboxes the value, so this works only when the column's
                            // runtime type matches the enum's underlying type.
                            retValue.ApiType = GetDataValue<ApiTypes>(dr, "APIType");
                        }
                    }
                }

                return retValue;
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("transType.txt", ex);
                throw ex;
            }
        }

        public TransType Select(string transtypeName, ApiTypes apiType)
        {

            TransType retValue = null;

            // Matches on the TranType code, not on TranName, and only among active rows.
            string strQuery = "SELECT * FROM TransactionTypes WHERE TranType=@name and apiType=@type and isActive=1";

            try
            {
                Database db = DatabaseFactory.CreateDatabase("mideno");
                using (DbCommand dbCommand = db.GetSqlStringCommand(strQuery))
                {
                    db.AddInParameter(dbCommand, "@name", DbType.String, transtypeName);
                    // The enum is cast to byte and sent as Int16; this widening keeps the same
                    // number.
                    db.AddInParameter(dbCommand, "@type", DbType.Int16, (byte)apiType);
                    using (IDataReader dr = db.ExecuteReader(dbCommand))
                    {
                        while (dr.Read())
                        {
                            retValue = new TransType();
                            retValue.ID = GetDataValue<int>(dr, "ID");
                            retValue.TransCode = GetDataValue<string>(dr, "TranType");
                            retValue.Name = GetDataValue<string>(dr, "TranName");
                            retValue.ApiType = GetDataValue<ApiTypes>(dr, "APIType");
                        }
                    }
                }

                return retValue;
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("transType.txt", ex);
                throw ex;
            }
        }

        public DataTable Select(string transTypeName, ApiTypes? apiType, string deptID)
        {
            // Department is a constant empty column, and API maps 1 to OTP and any other value to
            // Alert. Each filter below is appended only when its argument is given, so a null or
            // empty argument widens the search.
            string strQuery = "SELECT t.ID, t.trantype as 'Transaction Type', t.tranName as 'Transaction Name', '' as 'Department', CASE WHEN t.APIType=1 THEN 'OTP' ELSE 'Alert' END as 'API' "
                            + "FROM TransactionTypes t "
                            + "WHERE t.IsActive=1 ";

            if (!String.IsNullOrEmpty(transTypeName))
            {
                // Filters on tranName, unlike the two-argument Select, which matches the TranType
                // code.
                strQuery += "AND tranName=@name ";
            }

            if (apiType.HasValue)
            {
                strQuery += "AND APIType=@apiType ";
            }

            if (!String.IsNullOrEmpty(deptID))
            {
                // The department filter needs a join, spliced in by replacing the FROM text. Each
                // placeholder added here must get its parameter under the same condition below, or
                // the command fails for lack of a value.
                strQuery = strQuery.Replace("TransactionTypes t", "TransactionTypes t JOIN DepartsTrans dt ON t.id = dt.tranid");
                strQuery += "AND dt.deptid=@deptid ";
            }

            DataTable dt = new DataTable();

            try
            {
                Database db = DatabaseFactory.CreateDatabase("mideno");
                using (DbCommand dbCommand = db.GetSqlStringCommand(strQuery))
                {
                    if (!String.IsNullOrEmpty(transTypeName))
                    {
                        db.AddInParameter(dbCommand, "@name", DbType.String, transTypeName);
                    }

                    if (apiType.HasValue)
                    {
                        db.AddInParameter(dbCommand, "@apiType", DbType.Int16, (byte)apiType.Value);
                    }

                    if (!String.IsNullOrEmpty(deptID))
                    {
                        // Convert.ToInt32 throws on non-numeric text; that exception is logged and
                        // rethrown.
                        db.AddInParameter(dbCommand, "@deptid", DbType.Int32, Convert.ToInt32(deptID));
                    }

                    return db.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("transType.txt", ex);
                throw ex;
            }
        }

        public List<MIDENO_Department> SelectInvolvedDepartments(int transtypeID)
        {
            string strQuery = "SELECT d.deptID, d.deptCode FROM DepartsTrans dt join MideNo_Department d ON dt.deptID = d.deptID WHERE dt.TranID=@tranid";
            List<MIDENO_Department> retValue = new List<MIDENO_Department>();

            try
            {
                

                MIDENO_Department dept;
                Database db = DatabaseFactory.CreateDatabase("mideno");
                using (DbCommand dbCommand = db.GetSqlStringCommand(strQuery))
                {
                    db.AddInParameter(dbCommand, "@tranid", DbType.Int32, transtypeID);

                    using (IDataReader dr = db.ExecuteReader(dbCommand))
                    {
                        // Returns an empty list, not null, when the type has no linked
                        // departments.
                        while (dr.Read())
                        {
                            dept = new MIDENO_Department();
                            dept.DeptID = GetDataValue<int>(dr, "deptID");
                            dept.DepartCode = GetDataValue<string>(dr, "deptCode");
                            retValue.Add(dept);
                        }
                    }
                }

                return retValue;
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("transType.txt", ex);
                throw ex;
            }
        }

        public int Insert(TransType transType)
        {
            // The INSERT and the SELECT run as one batch on one command, so SCOPE_IDENTITY returns
            // the id generated by this insert; T-SQL needs no separator between them. New rows
            // start active, with created set by the server clock.
            string strQuery = "INSERT INTO TransactionTypes(TranType, TranName, APIType,created,isActive) VALUES(@TranType, @TranName, @APIType,getdate(),1)"
                 + "SELECT SCOPE_IDENTITY();";

            try
            {
                Database db = DatabaseFactory.CreateDatabase("mideno");
                using (DbCommand dbCommand = db.GetSqlStringCommand(strQuery))
                {
                    db.AddInParameter(dbCommand, "@TranType", DbType.String, transType.TransCode);
                    db.AddInParameter(dbCommand, "@TranName", DbType.String, transType.Name);
                    // ApiType is nullable, and .Value throws when it is empty, so a type without
                    // an API type fails before the command runs; the exception is logged and
                    // rethrown.
                    db.AddInParameter(dbCommand, "@APIType", DbType.Int16, (byte)transType.ApiType.Value);
                    // SCOPE_IDENTITY returns a decimal, which Convert.ToInt32 turns into the new
                    // ID.
                    return Convert.ToInt32(db.ExecuteScalar(dbCommand));
                }
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("transType.txt", ex);
                throw ex;
            }
        }

        public void Update(TransType transType)
        {
            // TranType, the code, is not in the SET list, so a type keeps the code it was created
            // with. Only the name and API type change, and modified is stamped by the server. An
            // id that matches no row is not an error.
            string strQuery = "UPDATE TransactionTypes SET TranName=@TranName, APIType=@APIType, modified=getdate() WHERE ID=@id";

            try
            {
                Database db = DatabaseFactory.CreateDatabase("mideno");
                using (DbCommand dbCommand = db.GetSqlStringCommand(strQuery))
                {
                    db.AddInParameter(dbCommand, "@id", DbType.Int32, transType.ID);
                    db.AddInParameter(dbCommand, "@TranName", DbType.String, transType.Name);
                    db.AddInParameter(dbCommand, "@APIType", DbType.Int16, (byte)transType.ApiType.Value);
                    db.ExecuteNonQuery(dbCommand);
                }
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("transType.txt", ex);
                throw ex;
            }
        }

        public void Delete(int id)
        {
            // Soft delete: the row and its DepartsTrans links remain, but queries filtering on
            // isActive=1 stop returning it.
            string strQuery = "UPDate TransactionTypes SET isActive=0 WHERE id=@id ";

            try
            {
                Database db = DatabaseFactory.CreateDatabase("mideno");
                using (DbCommand dbCommand = db.GetSqlStringCommand(strQuery))
                {
                    db.AddInParameter(dbCommand, "@id", DbType.Int32, id);
                    db.ExecuteNonQuery(dbCommand);
                }
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("transType.txt", ex);
                throw ex;
            }
        }

        public void InsertInvolvedDepartment(int transTypeID, int deptID)
        {
            // Adds one department link; calling it twice for the same pair is governed only by the
            // table's own constraints.
            string strQuery = "Insert INTO DepartsTrans(DeptID, TranID) VALUES (@DeptID, @TranID)";

            try
            {
                Database db = DatabaseFactory.CreateDatabase("mideno");
                using (DbCommand dbCommand = db.GetSqlStringCommand(strQuery))
                {
                    db.AddInParameter(dbCommand, "@DeptID", DbType.Int32, deptID);
                    db.AddInParameter(dbCommand, "@TranID", DbType.Int32, transTypeID);
                    db.ExecuteNonQuery(dbCommand);
                }
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("transType.txt", ex);
                throw ex;
            }
        }

        public void DeleteInvolvedDepartment(int transTypeID)
        {
            // Removes every department link of a type at once. Together with
            // InsertInvolvedDepartment this can replace a type's departments, though the two run
            // as separate commands with no shared transaction here.
            string strQuery = "DELETE FROM DepartsTrans WHERE TranID=@TranID";

            try
            {
                Database db = DatabaseFactory.CreateDatabase("mideno");
                using (DbCommand dbCommand = db.GetSqlStringCommand(strQuery))
                {
                    db.AddInParameter(dbCommand, "@TranID", DbType.Int32, transTypeID);
                    db.ExecuteNonQuery(dbCommand);
                }
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("transType.txt", ex);
                throw ex;
            }
        }

        protected T GetDataValue<T>(IDataReader dr, string columnName)
        {
            int ordinal = dr.GetOrdinal(columnName);
            // A DB null becomes default(T): 0 for int, null for string and the zero value for an
            // enum. Otherwise (T) is an unboxing cast, so the column's runtime type must match T
            // exactly, or its underlying type for an enum. For example, a bigint ID read as int
            // throws InvalidCastException.
            if (!dr.IsDBNull(ordinal))
            {
                return (T)dr.GetValue(ordinal);
            }
            return default(T);
        }
    }
}
