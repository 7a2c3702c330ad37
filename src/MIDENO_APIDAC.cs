/*
 * Runs the MO/MT message flow against the "mideno" database through DACManager. retrieveMO loads
 * the oldest unprocessed MO row into an APIparam. getKeyID looks up key data by FSMOID.
 * insertMTlog sends an insert into MIDENO_MTLog_Daily to a message queue rather than running it,
 * and the update methods mark the MO row. Most methods build SQL from values passed through
 * SqlLiteral.Escape and return a Boolean. On an exception they log the SQL text and the exception
 * under errLogPath instead of throwing. The APIparam object is shared state that calls read and
 * overwrite, so the order of calls changes what later lookups match.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Data;
using System.Web;
using Common.Business.Data;
using Common.Business.Components;
using Business.Entities;
using Microsoft.Practices.EnterpriseLibrary.Data;
namespace MIDENO.Business.Data
{
    public class MIDENO_APIDAC
    {
        /// <summary>
        /// Read once when the type is first used, and prepended to statements that call
        /// DecryptByKey or EncryptByKey so it runs earlier in the same batch.
        /// </summary>
        private static string SQLKey = ConfigurationManager.AppSettings.Get("SQLKEY");
        private static string logPath = ConfigurationManager.AppSettings.Get("errLogPath");

        public Boolean retrieveMO(APIparam apiParam)
        {
            Boolean rStatus = false;
            string strCmd = "";
            List<string> resultReader = new List<string>();
            resultReader.Clear();
            DACManager dacM = new DACManager();
            try
            {
                // Picks the oldest unprocessed row by MODate; the column positions matter below: 0
                // msisdn (decrypted), 1 MOMsg, 2 MODate, 3 shortcode, 4 MOID, 5 telcoid, 6 FSMOID.
                strCmd = SQLKey + " select top 1 CONVERT(varchar, DecryptByKey(msisdn)),MOMsg,MODate,shortcode,MOID,telcoid, FSMOID from MIDENO_MOLog  where processedFlag = 0 order by MODate";
                // The indexing below treats the result as the column values of one row, in SELECT
                // order.
                resultReader = dacM.getColumnData(strCmd, "mideno");
                if (resultReader.Count > 0)
                {
                    apiParam.Msisdn = resultReader[0];
                    apiParam.MOmsg = resultReader[1];
                    // This overwrites the raw message from the previous line with its URL-encoded
                    // form; for example "hi there" becomes "hi+there".
                    apiParam.MOmsg = HttpUtility.UrlEncode(resultReader[1]);
                    apiParam.MOdate = resultReader[2];
                    apiParam.Shortcode = resultReader[3];
                    // MOID receives index 6, the FSMOID column, not index 4; getKeyID and the
                    // update methods then match FSMOID against this value.
                    apiParam.MOID = resultReader[6];
                    apiParam.TelcoID = resultReader[5];
                    // false is returned both when no row is waiting and when the query throws.
                    rStatus = true;
                }
            }
            catch (Exception ex)
            {
                CommonLogger.LogErrorLine("MIDENO_APIDAC_SQL.txt", logPath, strCmd);
                CommonLogger.LogException("MIDENO_APIDAC.txt", logPath, ex);
            }
            return rStatus;
        }

        public Boolean updateMOProcessedFlag(APIparam apiParam)
        {
            //update processFlag to 1
            string strCmd = "";
            DACManager dacM = new DACManager();
            Boolean rStatus = false;
            try
            {
                // Matches FSMOID against apiParam.MOID, which holds the FSMOID from retrieveMO
                // only until getKeyID replaces it with the MOID column.
                strCmd = "update MIDENO_MOLog set processedFlag = 1 where FSMOID ='" + SqlLiteral.Escape(apiParam.MOID) + "'";
                dacM.NonReturnQuery(strCmd, "mideno");
                // true means the statement ran without an exception, not that a row changed.
                rStatus = true;
            }
            catch (Exception ex)
            {
                CommonLogger.LogErrorLine("MIDENO_APIDAC_SQL.txt", logPath, strCmd);
                CommonLogger.LogException("MIDENO_APIDAC.txt", logPath, ex);
            }
            return rStatus;

        }
        public Boolean updateMOStatus(APIparam apiParam)
        {
            string strCmd = "";
            DACManager dacM = new DACManager();
            Boolean rStatus = false;
            try
            {
                // Uses the same FSMOID-versus-MOID match as updateMOProcessedFlag, so it depends
                // on the same call order.
                strCmd = "update MIDENO_MOLog set status = '" + SqlLiteral.Escape(apiParam.MOStatus) + "' where FSMOID ='" + SqlLiteral.Escape(apiParam.MOID) + "'";
                dacM.NonReturnQuery(strCmd, "mideno");
                rStatus = true;
            }
            catch (Exception ex)
            {
                CommonLogger.LogErrorLine("MIDENO_APIDAC_SQL.txt", logPath, strCmd);
                CommonLogger.LogException("MIDENO_APIDAC.txt", logPath, ex);
            }
            return rStatus;

        }
        public Boolean getKeyID(APIparam apiParam)
        {
            Boolean rStatus = false;
            string strCmd = "";
            List<string> resultReader = new List<string>();
            resultReader.Clear();
            DACManager dacM = new DACManager();
            try
            {
                // Looks the row up by FSMOID, using the value that retrieveMO stored in MOID.
                strCmd = "select keyid, shortcode, MOID, FSMOID from MIDENO_MOLog where FSMOID ='" + SqlLiteral.Escape(apiParam.MOID) + "'";
                resultReader = dacM.getColumnData(strCmd, "mideno");
                if (resultReader.Count > 0)
                {
                    // A non-numeric keyid makes Convert.ToInt32 throw before any property is set;
                    // the exception is logged and false is returned.
                    apiParam.KeyID = Convert.ToInt32(resultReader[0]);
                    apiParam.Shortcode = resultReader[1];
                    // After this line MOID holds the MOID column and FSMOID the FSMOID column, so
                    // later calls that match FSMOID against MOID use a different value.
                    apiParam.MOID = resultReader[2];
                    apiParam.FSMOID = resultReader[3];
                    rStatus = true;
                }
            }
            catch (Exception ex)
            {
                CommonLogger.LogErrorLine("MIDENO_APIDAC_SQL.txt", logPath, strCmd);
                CommonLogger.LogException("MIDENO_APIDAC.txt", logPath, ex);
            }
            return rStatus;
        }
        public Boolean insertMTlog(APIparam apiParam)
        {
            string strCmd = "";
            DACManager dacM = new DACManager();
            Boolean rStatus = false;
            try
            {
                // An empty MT message skips the queue but still reports success; a null message
                // does not equal "", so it takes the insert branch.
                if (apiParam.MTmsg != "")
                {
                    // The msisdn is wrapped in EncryptByKey with the named symmetric key, and
                    // MTDate comes from the server's getdate().
                    strCmd = " insert into MIDENO_MTLog_Daily(keyid, shortcode,msisdn,telcoid,MTMsg,MTDate,MTPrice,MTID,Status,MOID,FSMOID) values('" + apiParam.KeyID + "','" + SqlLiteral.Escape(apiParam.Shortcode) + "',EncryptByKey(Key_GUID('PasswordFieldSymmetricKey'),'" + SqlLiteral.Escape(apiParam.Msisdn) + "'),'" + SqlLiteral.Escape(apiParam.TelcoID) + "','" + SqlLiteral.Escape(apiParam.MTmsg) + "',  getdate(),'" + SqlLiteral.Escape(apiParam.MTPrice) + "','" + SqlLiteral.Escape(apiParam.MTID) + "','" + SqlLiteral.Escape(apiParam.MTStatus) + "','" + SqlLiteral.Escape(apiParam.MOID) + "','" + SqlLiteral.Escape(apiParam.FSMOID) + "')";
                    // The sqlPath setting gives the path of the message queue.
                    string qServer = ConfigurationManager.AppSettings.Get("sqlPath");
                    string queueMessage = SQLKey + strCmd;
                    // The statement, with the SQLKEY prefix, is sent as the message body with the
                    // label MIDENO_INSERT instead of being executed here; success means only that
                    // the send did not throw.
                    using (System.Messaging.MessageQueue queue = new System.Messaging.MessageQueue(qServer))
                    {
                        queue.Send(queueMessage, "MIDENO_INSERT");
                    }

                    rStatus = true;
                }
                else
                {
                    rStatus = true;
                }

            }
            catch (Exception ex)
            {
                // Masks the phone number in the logged SQL by replacing its quoted, escaped
                // literal with '***'.
                CommonLogger.LogErrorLine("MIDENO_APIDAC_SQL.txt", logPath, strCmd.Replace("'" + SqlLiteral.Escape(apiParam.Msisdn) + "'", "'***'"));
                CommonLogger.LogException("MIDENO_APIDAC.txt", logPath, ex);
            }
            return rStatus;
        }
        public Boolean insKeywordSelection(APIparam apiParam)
        {
            DACManager dacM = new DACManager();
            try
            {
                // Category is fixed at 2, which is the category getDateFromKeywordSelection
                // counts; the date is DateTime.Now turned into text with the current culture's
                // format.
                string sqlCommand = @"INSERT INTO KeywordSelection(" +
                                     "[KeyID]," +
                                     "[Shortcode]," +
                                     "[Date]," +
                                     "[Category])" +
                                     "VALUES('" + apiParam.KeyID + "'," +
                                     "'" + SqlLiteral.Escape(apiParam.Shortcode) + "'," +
                                     "'" + DateTime.Now + "'," +
                                     " 2" + ")";
               // The result is whatever DACManager.ExecuteNonQuery reports.
               bool done = dacM.ExecuteNonQuery(sqlCommand, "mideno");
               return done;
            }
            catch (Exception ex)
            {
                DateTime dateTimeLog = DateTime.Now;
                // Year, month and day are joined without padding, so single-digit months and days
                // such as 3 and 5 appear as one digit in the file name.
                CommonLogger.LogToFile("MIDENO_APIDAC" + dateTimeLog.Year.ToString() + dateTimeLog.Month.ToString() + dateTimeLog.Day.ToString() + ".txt", ex);
                return false;
            }
        }

        public Boolean getDateFromKeywordSelection(APIparam apiParam)
        {
            try
            {
                DACManager dacM = new DACManager();
                bool status = false;
                // convert with style 120, cut to 10 characters, gives today's date as yyyy-mm-dd;
                // the query counts category-2 rows for this keyid and shortcode on that date.
                string strCmd = @" SELECT count(1) From KeywordSelection WHERE  Date = convert(varchar(10), getdate(), 120) and keyid='" + apiParam.KeyID + "'and shortcode='" + SqlLiteral.Escape(apiParam.Shortcode) + "' and category=2";
                DataSet results = dacM.RetrieveDataSet(strCmd, "mideno");
                int count = 0;
                // TryParse leaves count at 0 when the value does not parse; an empty table throws
                // on Rows[0] and the catch returns false.
                int.TryParse(results.Tables[0].Rows[0][0].ToString(), out count);
                if (count > 0)
                {
                    status = true;
                }
                return status;
            }
            catch (Exception ex)
            {
                DateTime dateTimeLog = DateTime.Now;
                CommonLogger.LogToFile("MIDENO_APIDAC" + dateTimeLog.Year.ToString() + dateTimeLog.Month.ToString() + dateTimeLog.Day.ToString() + ".txt", ex);
                return false;
            }
        }

        public Boolean insertExceptionlog(APIparam apiParam)
        {
            string strCmd = "";
            DACManager dacM = new DACManager();
            Boolean rStatus = false;
            try
            {
                // The errorCode column receives MTStatus, and the msisdn is encrypted as in
                // insertMTlog.
                strCmd = SQLKey + "insert into MIDENO_ExceptionLogIOD(msisdn,shortcode,keyid,datecreated,errorCode) values(EncryptByKey(Key_GUID('PasswordFieldSymmetricKey'),'" + SqlLiteral.Escape(apiParam.Msisdn) + "'),'" + SqlLiteral.Escape(apiParam.Shortcode) + "','" + apiParam.KeyID + "',  getdate(),'" + SqlLiteral.Escape(apiParam.MTStatus) + "')";
                dacM.NonReturnQuery(strCmd, "mideno");
                rStatus = true;
            }
            catch (Exception ex)
            {
                CommonLogger.LogErrorLine("MIDENO_APIDAC_SQL.txt", logPath, strCmd);
                CommonLogger.LogException("MIDENO_APIDAC.txt", logPath, ex);
            }
            return rStatus;
        }

        public Boolean getMTUserPass(string ClientId, APIparam apiParam)
        {
            Boolean rStatus = false;
            string strCmd = "";
            List<string> resultReader = new List<string>();
            resultReader.Clear();
            DACManager dacM = new DACManager();
            try
            {
                // This lookup uses a different connection name, "MYPremium".
                strCmd = "select clientname,pass from mk_client where clientID ='" + SqlLiteral.Escape(ClientId) + "'";
                resultReader = dacM.getColumnData(strCmd, "MYPremium");
                if (resultReader.Count > 0)
                {
                    apiParam.MTUser = resultReader[0];
                    apiParam.MTPass = resultReader[1];
                    rStatus = true;
                }
            }
            catch (Exception ex)
            {
                CommonLogger.LogErrorLine("MIDENO_APIDAC_SQL.txt", logPath, strCmd);
                CommonLogger.LogException("MIDENO_APIDAC.txt", logPath, ex);
            }
            return rStatus;
        }
        public Boolean getMIDENOUserPass(string username, string pass)
        {
            Boolean rStatus = false;
            string strCmd = "";
            DACManager dacM = new DACManager();
            try
            {
                // Returns true when any row matches both username and userpass as stored.
                strCmd = "select userid from dbo.MIDENO_API_Info where username='" + SqlLiteral.Escape(username) + "'" + " and userpass='" + SqlLiteral.Escape(pass) + "'";
                DataTable dt = dacM.RetrieveDataRecords(strCmd, "mideno");
                if (dt.Rows.Count > 0)
                {
                    rStatus = true;
                }
            }
            catch (Exception ex)
            {
                // Logs a rebuilt query with the password replaced by '***', so the password text
                // is not written to the log.
                CommonLogger.LogErrorLine("MIDENO_APIDAC_SQL.txt", logPath, "select userid from dbo.MIDENO_API_Info where username='" + SqlLiteral.Escape(username) + "' and userpass='***'");
                CommonLogger.LogException("MIDENO_APIDAC.txt", logPath, ex);
            }
            return rStatus;
        }
        public string getCategoryFromShortCode(string shortcode)
        {
            string strCmd=string.Empty;
            string strResult=string.Empty;
            DACManager dacM = new DACManager();
            List<string> dt=null;
            try
            {
                strCmd = "select category from [dbo].[MIDENO_Shortcode] where shortcode='"+SqlLiteral.Escape(shortcode)+"'";
                 dt = dacM.getColumnData(strCmd, "mideno");
                if (dt.Count > 0)
                {
                   // Only the first value is used; an unknown shortcode or an error leaves the
                   // empty string.
                   strResult= dt[0];
                }

            }
            catch (Exception ex)
            {
                CommonLogger.LogErrorLine("MIDENO_APIDAC_SQL.txt", logPath, strCmd);
                CommonLogger.LogException("MIDENO_APIDAC.txt", logPath, ex);

            }
            return strResult;
        }

        /// <summary>
        /// The same null-to-default reader helper as DataAccessComponent.GetDataValue; this class
        /// does not derive from that base.
        /// </summary>
        private T GetDataValue<T>(IDataReader dr, string columnName)
        {
            int ordinal = dr.GetOrdinal(columnName);
            return dr.IsDBNull(ordinal) ? default(T) : (T)dr.GetValue(ordinal);
        }
    }
}
