/*
 * Reads and writes a whitelist table of phone numbers that are stored encrypted with a SQL Server
 * symmetric key. Every method builds one T-SQL batch, prepends the SQLKey setting, and runs it
 * through DACManager on the "mideno" connection. Text values are passed through Quote and ID lists
 * through IdList before they are concatenated into the batch. Insert and edit check decrypted
 * numbers first, so a number already present in another row is not written again. Any failure is
 * logged to Whitelist.txt and rethrown to the caller.
 */
using System;
using System.Text;
using Business.Entities;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Common.Business.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using System.Configuration;
using Common.Business.Components;

namespace MIDENO.Business.Data
{
    public class MIDENO_WhitelistDAC
    {
        DACManager DACmgt = new DACManager();
        /// <summary>
        /// Read once from the SQLKEY app setting and placed at the head of every batch, so it runs
        /// before the EncryptByKey and DecryptByKey calls in that same batch.
        /// </summary>
        static string SQLKey = ConfigurationManager.AppSettings.Get("SQLKEY");

        /// <summary>
        /// Doubles each apostrophe so the value stays inside a T-SQL string literal, e.g. O'Neil
        /// becomes O''Neil. A null input returns null, which concatenates as an empty string.
        /// </summary>
        private static string Quote(string value)
        {
            if (value == null)
                return null;
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Keeps only digits, commas, spaces and hyphens, so "1, 2;3x" becomes "1, 23". A null
        /// input returns null.
        /// </summary>
        private static string IdList(string value)
        {
            if (value == null)
                return null;
            StringBuilder sb = new StringBuilder();
            foreach (char ch in value)
            {
                if (char.IsDigit(ch) || ch == ',' || ch == ' ' || ch == '-')
                    sb.Append(ch);
            }
            return sb.ToString();
        }

        public int Whitelist_Insert(MIDENO_Whitelist phoneDetail)
        {
            try
            {
                // The IF NOT EXISTS guard compares decrypted numbers, because the encrypted column
                // values cannot be compared directly. When the number already exists, the INSERT
                // is skipped without an error.
                var sqlQuery = SQLKey + " if not exists (SELECT convert(varchar,DecryptByKey(Msisdn)) as phoneNumber from dbo.MIDENO_Whitelist where convert(varchar,DecryptByKey(Msisdn))= '" + Quote(phoneDetail.PhoneNo) + "' )"+
                            "INSERT INTO dbo.MIDENO_Whitelist(Msisdn,Telco, Remark, ModifiedBy,ModifiedDate)\r\n                            VALUES (EncryptByKey(Key_GUID('PasswordFieldSymmetricKey'),'" + Quote(phoneDetail.PhoneNo) + "')," +
                            "'" + Quote(phoneDetail.Telco) + "','" + Quote(phoneDetail.Remark) + "'," + phoneDetail.ModifiedBY + ",GETDATE())";

                // Returns whatever ExecuteNonQueryWithReturnID reports for this batch, unchanged.
                int ReturnID = DACmgt.ExecuteNonQueryWithReturnID(sqlQuery, "mideno");
                return ReturnID;
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("Whitelist.txt", ex);
                throw ex;
            }
        }

        public void Whitelist_Edit(MIDENO_Whitelist phoneDetail)
        {
            try
            {
                string sqlQuery = "";
                // Excluding the row's own id lets a row be saved with its current number. If
                // another row already holds the new number, nothing is updated and no error is
                // raised.
                sqlQuery = SQLKey + " if not exists (SELECT convert(varchar,DecryptByKey(Msisdn)) as phoneNumber from dbo.MIDENO_Whitelist where convert(varchar,DecryptByKey(Msisdn))= '" + Quote(phoneDetail.PhoneNo) + "' AND id <> " + phoneDetail.ID+ " ) Update dbo.MIDENO_Whitelist\r\n" +
                               "                               set Msisdn = EncryptByKey(Key_GUID('PasswordFieldSymmetricKey'),'" + Quote(phoneDetail.PhoneNo) + "'),Telco = '" + Quote(phoneDetail.Telco)  + "',Remark = '" + Quote(phoneDetail.Remark) + "',ModifiedDate = GETDATE()," +
                               "ModifiedBy = " + phoneDetail.ModifiedBY + "where id = " + phoneDetail.ID;

                DACmgt.NonReturnQuery(sqlQuery, "mideno");

            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("Whitelist.txt", ex);
                throw ex;
            }
        }

        public bool Whitelist_Delete(int ID)
        {
            try
            {
                string sqlQuery = "";
                // Returns true once the statement runs. Any failure throws, so false is never
                // returned.
                sqlQuery = SQLKey + " delete from dbo.MIDENO_Whitelist where ID = " + ID + "";
                DACmgt.ExecuteNonQuery(sqlQuery, "mideno");
                return true;
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("Whitelist.txt", ex);
                throw ex;
            }
        }

        public bool Whitelist_DeleteItems(string IDs)
        {
            try
            {
                string sqlQuery = "";
                // IDs is a comma-separated list, e.g. "3,7,9" produces IN (3,7,9).
                sqlQuery = SQLKey + " delete from dbo.MIDENO_Whitelist where ID IN (" + IdList(IDs) + ")";
                DACmgt.ExecuteNonQuery(sqlQuery, "mideno");
                return true;
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("Whitelist.txt", ex);
                throw ex;
            }
        }

        public DataSet Whitelist_Select(MIDENO_Whitelist phoneDetail)
        {
            try
            {
                string sqlQuery = "";
                string additionalFilter = "";
                string orderBy = " order by L.ModifiedDate desc";

                // The join on ModifiedBy = uID means only rows whose modifier exists in
                // MIDENO_User are returned.
                sqlQuery = SQLKey + " select L.id,convert(varchar, DecryptByKey(L.Msisdn)) as phoneNumber,L.Telco,L.id,L.Remark,L.ModifiedDate, U.userName as userID" +
                                "\r\n                                from dbo.MIDENO_Whitelist as L, dbo.MIDENO_User as U" +
                                "\r\n                                Where L.ModifiedBy = U.uID ";

                if (!string.IsNullOrWhiteSpace(phoneDetail.PhoneNo))
                {
                    // Matches any substring of the decrypted number, so "12" finds both 0123 and
                    // 9912.
                    additionalFilter = additionalFilter + " AND convert(varchar,DecryptByKey(L.Msisdn)) LIKE '%" + Quote(phoneDetail.PhoneNo) + "%'";
                }

                if (!string.IsNullOrWhiteSpace(phoneDetail.Telco))
                    additionalFilter = additionalFilter + " AND L.Telco LIKE '%" + Quote(phoneDetail.Telco) + "%'";

                sqlQuery = sqlQuery + additionalFilter + orderBy;

                // Filters are appended before the ORDER BY, so the newest modified rows come
                // first.
                return DACmgt.RetrieveDataSet(sqlQuery, "mideno");
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("Whitelist.txt", ex);
                throw ex;
            }
        }

        public int Whitelist_Unique(string msisdn, string id = "")
        {
            try
            {
                string sqlQuery = "";

                sqlQuery = SQLKey + " SELECT COUNT(1) from dbo.MIDENO_Whitelist where convert(varchar,DecryptByKey(Msisdn))= '" + Quote(msisdn) + "' ";

                if (!string.IsNullOrWhiteSpace(id))
                {
                    // Passing the edited row's id leaves that row out of the count, so only other
                    // rows holding the number are counted.
                    sqlQuery = sqlQuery + " AND id <> " + IdList(id);
                }
                return DACmgt.GetRowsCount(sqlQuery, "mideno");
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("Whitelist.txt", ex);
                throw ex;
            }
        }
    }
}
