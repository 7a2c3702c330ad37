/*
 * Data access for the push API: credential checks against the "bulkSMS" and "mideno" databases,
 * keyword and department lookups, per-message bulk log rows, once-a-day keyword selection markers,
 * exception logging and a block-list test. Text values enter the SQL through Escape, and
 * statements that call EncryptByKey or DecryptByKey run after the configured SQLKEY prefix.
 * InsertBulkLog returns the id of the log row it writes, and that id is later passed to
 * UpdateBulkLog. Most failures are logged to a date-named file and turned into false or 0;
 * getMIDENOUserPass rethrows instead.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Configuration;
using System.Linq;

using Common.Business.Components;
using Common.Business.Data;

using Business.Entities;

using Microsoft.Practices.EnterpriseLibrary.Data;

namespace MIDENO.Business.Data
{
    public class MIDENO_PushAPIDAC
    {
        private DACManager DACmgt = new DACManager();
        /// <summary>
        /// Each check method replaces this with its own query result, so it holds only the latest
        /// result set.
        /// </summary>
        private DataSet ds = new DataSet();
        /// <summary>
        /// Read once when the type is first used. Its text is prepended to every statement that
        /// encrypts or decrypts, and to UpdateBulkLog, so it runs first in the same batch.
        /// </summary>
        private static string SQLKey = ConfigurationManager.AppSettings.Get("SQLKEY");

        private static string Escape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #region Check
        public bool chkUser(string userid, string password)
        {
            try
            {
                string sql;
                // Looks the member up in the "bulkSMS" database; any matching row means the pair
                // is accepted.
                sql = "SELECT membername, memberpassword from dbo.gen_member where membername='" + Escape(userid) + "' and password='" + Escape(password) + "'";
                ds = DACmgt.RetrieveDataSet(sql, "bulkSMS");
                if (ds.Tables[0].Rows.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Year, month and day are joined without zero padding, so these names differ in
                // form from the yyyyMMdd names used by InsertBulkLog and UpdateBulkLog.
                DateTime dtNow = DateTime.Now;
                CommonLogger.LogToFile("MIDENO_PushAPI_DAC" +
                    dtNow.Year.ToString() + dtNow.Month.ToString() + dtNow.Day.ToString(), ex);
                // An error reads as a failed check, not an exception.
                return false;
            }
        }

        public int chkKeyword(string keyword, string deptCode)
        {
            try
            {
                string sql;
                // Filters by keyword and department only, not by short code; if several active
                // rows match, the first row returned is used.
                sql = "select keyid from dbo.MIDENO_Keyword where keyword = '" + Escape(keyword) + "' AND deptCode='"+Escape(deptCode)+"'  AND status='1'";
                ds = DACmgt.RetrieveDataSet(sql, "mideno");
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // A non-positive id, no row, or any parse or query failure all give 0, so
                    // callers treat 0 as not found.
                    if (int.Parse(ds.Tables[0].Rows[0][0].ToString()) > 0)
                    {
                        return int.Parse(ds.Tables[0].Rows[0][0].ToString());
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                DateTime dtNow = DateTime.Now;
                CommonLogger.LogToFile("MIDENO_PushAPI_DAC" +
                    dtNow.Year.ToString() + dtNow.Month.ToString() + dtNow.Day.ToString(), ex);
                return 0;
            }
        }

        public int CheckDepartment(string department)
        {
            try
            {
                string sql;
                // Returns the department's id, or 0 when no row matches, the id is not positive or
                // the lookup fails.
                sql = "select deptID from dbo.MIDENO_Department where deptCode =  '" + Escape(department) + "'";
                ds = DACmgt.RetrieveDataSet(sql, "mideno");
                if (ds.Tables[0].Rows.Count > 0)
                {
                    if (int.Parse(ds.Tables[0].Rows[0][0].ToString()) > 0)
                    {
                        return int.Parse(ds.Tables[0].Rows[0][0].ToString());
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                DateTime dtNow = DateTime.Now;
                CommonLogger.LogToFile("MIDENO_PushAPI_DAC" +
                    dtNow.Year.ToString() + dtNow.Month.ToString() + dtNow.Day.ToString(), ex);
                return 0;
            }
        }
        #endregion

        #region Insert
        public int InsertBulkLog(MIDENO_PushAPI param, bool endOfRetry)
        {
            string sql;

            // INSERT and SELECT SCOPE_IDENTITY() go in one batch, so ExecuteScalar returns the new
            // row's id. An empty Msisdn is stored as the literal 0 instead of an encrypted value.
            // Text goes in as an N'' Unicode literal with its quotes doubled inline, and the
            // keyword value fills the keyid column.
            sql = SQLKey + "INSERT INTO dbo.MIDENO_BulkLog_Daily(deptCode, campaignCode, msisdn, keyid, MTMessage, Priority, type, userid, password, groupID, status)" +
                         "VALUES('" + Escape(param.DeptCode) + "','" + Escape(param.CampaignID) + "'," + (string.IsNullOrEmpty(param.Msisdn) ? "0" : "EncryptByKey(Key_GUID('PasswordFieldSymmetricKey'),'" + Escape(param.Msisdn) + "')") + ",'" + Escape(param.Keyword) +
                         "',N'" + (string.IsNullOrEmpty(param.Text) ? "" : param.Text.Replace("'", "''")) + "','" + Escape(param.Priority) + "','" + Escape(param.Type) + "',N'" + Escape(param.UserID) + "','" + Escape(param.Password) +
                         "','" + Escape(param.GroupID) + "','" + Escape(param.Status) + "')SELECT SCOPE_IDENTITY();";

            try
            {
                Database db = DatabaseFactory.CreateDatabase("mideno");
                using (DbCommand dbCommand = db.GetSqlStringCommand(sql))
                    return Convert.ToInt32(db.ExecuteScalar(dbCommand));

            }
            catch (Exception ex)
            {
                // Logs only on the last attempt, so a caller can retry and only the final failure
                // is written; every failure returns 0.
                if (endOfRetry == true)
                {
                    DateTime dtNow = DateTime.Now;
                    // Masks the password in the logged SQL by replacing its exact escaped, quoted
                    // literal with '****'; any other literal with the same text is masked too.
                    string loggedSql = string.IsNullOrEmpty(param.Password) ? sql : sql.Replace("'" + Escape(param.Password) + "'", "'****'");
                    CommonLogger.LogToFile("MIDENO_PushAPI_DAC" + dtNow.ToString("yyyyMMdd") + ".txt", ex, loggedSql);
                }
                return 0;
            }
        }

        public bool insKeywordSelection(MIDENO_PushAPI param)
        {
            // This local DACManager hides the field for the duration of this call.
            DACManager DACmgt = new DACManager();
            try
            {
                string sql;
                // The keyword value fills the KeyID column, and the date is DateTime.Now in its
                // current-culture string form, which the server must be able to parse. Category 0
                // is the value getDateFromKeywordSelection looks for.
                sql = "INSERT INTO KeywordSelection([KeyID],[Shortcode],[Date],[Category])VALUES('" +
                    Escape(param.Keyword) + "','" + Escape(param.ShortCode) + "','" + DateTime.Now + "', 0)";
                return DACmgt.ExecuteNonQuery(sql, "mideno");
            }
            catch (Exception ex)
            {
                DateTime dtNow = DateTime.Now;
                CommonLogger.LogToFile("MIDENO_PushAPI_DAC" + dtNow.Year.ToString() + dtNow.Month.ToString()
                    + dtNow.Day.ToString() + ".txt", ex);
                return false;
            }

        }

        public bool getDateFromKeywordSelection(MIDENO_PushAPI param)
        {
            try
            {
                DACManager DACmgt = new DACManager();
                bool result = false;

                // Style 120 cut to varchar(10) gives today's server date as yyyy-mm-dd. Any count
                // above zero means this keyword and short code were already recorded today under
                // category 0.
                string sqlSelect = " SELECT count(1) From KeywordSelection WHERE " +
                     " Date = convert(varchar(10), getdate(), 120)" +
                     " and keyid='" + Escape(param.Keyword) + "'" +
                     "and shortcode='" + Escape(param.ShortCode) + "' and category=0";

                DataSet dsSelect = DACmgt.RetrieveDataSet(sqlSelect, "mideno");
                int count = 0;
                // TryParse leaves count at 0 when the value does not parse, which reads as not
                // recorded.
                int.TryParse((dsSelect.Tables[0].Rows[0][0]).ToString(), out count);
                if (count > 0)
                {
                    result = true;
                }
                return result;
            }
            catch (Exception ex)
            {
                DateTime dtNow = DateTime.Now;
                CommonLogger.LogToFile("REQ_MIDENO_DAC" + dtNow.Year.ToString() + dtNow.Month.ToString()
                    + dtNow.Day.ToString() + ".txt", ex);
                return false;
            }
        }
        #endregion

        #region Update
        public void UpdateBulkLog(MIDENO_PushAPI param, int bulkID)
        {
            string sql;

            // bulkID is the id that InsertBulkLog returned. MTID is appended without quotes, so
            // its text must read as a SQL value. Failures are logged with the full statement and
            // not rethrown.
            sql = SQLKey + "UPDATE MIDENO_BulkLog_Daily SET mtid=" + param.MTID + ", status='" + Escape(param.Status) + "' WHERE id=" + bulkID;
            try
            {
                Database db = DatabaseFactory.CreateDatabase("mideno");
                using (DbCommand dbCommand = db.GetSqlStringCommand(sql))
                    db.ExecuteNonQuery(dbCommand);
            }
            catch (Exception ex)
            {
                DateTime dtNow = DateTime.Now;
                CommonLogger.LogToFile("MIDENO_PushAPI_DAC" +
                    dtNow.ToString("yyyyMMdd") + ".txt", ex, sql);
            }
        }

        #endregion

        #region Exception
        public bool insBulkExceptionLog(MIDENO_PushAPI Param)
        {
            try
            {
                string sql;
                // The msisdn is encrypted as in InsertBulkLog, but an empty one gets no special
                // case here; Status is written into the errorcode column.
                sql = SQLKey + "INSERT INTO dbo.MIDENO_ExceptionLogBulk (msisdn,campaignCode,errorcode,shortcode,keyword, deptCode)" +
                    "VALUES (EncryptByKey(Key_GUID('PasswordFieldSymmetricKey'),'" + Escape(Param.Msisdn) + "'),'" + Escape(Param.CampaignID) + "','" + Escape(Param.Status) +
                    "','" + Escape(Param.ShortCode) + "','" + Escape(Param.Keyword) + "','" + Escape(Param.DeptCode) + "')";

                return DACmgt.ExecuteNonQuery(sql, "mideno");

            }
            catch (Exception ex)
            {
                DateTime dtNow = DateTime.Now;
                CommonLogger.LogToFile("MIDENO_PushAPI_DAC" +
                    dtNow.Year.ToString() + dtNow.Month.ToString() + dtNow.Day.ToString(), ex);
                return false;
            }
        }
        #endregion

        #region UserPass
        public bool getMIDENOUserPass(string username, string pass)
        {
            string SQL = "";
            try
            {
                SQL = "select userid from dbo.MIDENO_API_Info where username='" + Escape(username) + "' and userpass='" + Escape(pass) + "'";

                Database db = DatabaseFactory.CreateDatabase("mideno");
                using (DbCommand dbCommand = db.GetSqlStringCommand(SQL))
                {
                    // ExecuteScalar gives null when no row matches, and Convert.ToInt32(null) is
                    // 0, so a failed match returns false without throwing.
                    int userid = Convert.ToInt32(db.ExecuteScalar(dbCommand));
                    return userid > 0;

                }

            }
            catch (Exception ex)
            {
                DateTime dtNow = DateTime.Now;
                CommonLogger.LogToFile("MIDENO_PushAPI_DAC" +
                    dtNow.ToString("yyyyMMdd") + ".txt", ex);

                // Unlike the other methods here, a failure is logged and then rethrown, so the
                // caller sees it.
                throw ex;
            }
        }
        #endregion

        #region Block List
        public bool isBlockList(string number)
        {
            try
            {
                // Each stored number is decrypted and converted to varchar before being compared
                // with the escaped input.
                string sql = SQLKey + "SELECT id from dbo.MIDENO_BlockNoList where convert(varchar,DecryptByKey(phoneNumber)) = '" + Escape(number) + "'";
                int count = DACmgt.ExecuteNonQueryWithReturnID(sql, "mideno");

                // Any positive value from the helper means the number is blocked; failures count
                // as not blocked and are logged to an MTProcessorDAC file.
                if (count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                DateTime dtNow = DateTime.Now;
                CommonLogger.LogToFile("MTProcessorDAC" +
                    dtNow.Year.ToString() + dtNow.Month.ToString() + dtNow.Day.ToString(), ex);
                return false;
            }
        }
        #endregion
    }

}
