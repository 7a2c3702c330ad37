/*
 * Checks, changes and reads the API credentials in dbo.MIDENO_API_Info on the "mideno" connection
 * through DACManager. Errors are logged under errLogPath, with the password masked as '***' where
 * the query contains one, and become a false or empty result instead of being thrown.
 */
using System;
using System.Configuration;
using System.Linq;
using Common.Business.Data;
using Common.Business.Components;
using System.Data;
namespace MIDENO.Business.Data
{
    public class MIDENO_APIPassDAC
    {
        private static string logPath = ConfigurationManager.AppSettings.Get("errLogPath");
        public Boolean getMIDENOUserPass(string username, string pass)
        {
            Boolean rStatus = false;
            string strCmd = "";
            DACManager dacM = new DACManager();
            try
            {
                // The same credential match as MIDENO_APIDAC.getMIDENOUserPass, but it logs to
                // this class's own files.
                strCmd = "select userid from dbo.MIDENO_API_Info where username='" + SqlLiteral.Escape(username) + "'" + " and userpass='" + SqlLiteral.Escape(pass) + "'";
                DataTable dt = dacM.RetrieveDataRecords(strCmd, "mideno");
                if (dt.Rows.Count > 0)
                {
                    rStatus = true;
                }
            }
            catch (Exception ex)
            {
                CommonLogger.LogErrorLine("MIDENO_APIPassDAC_SQL.txt", logPath, "select userid from dbo.MIDENO_API_Info where username='" + SqlLiteral.Escape(username) + "' and userpass='***'");
                CommonLogger.LogException("MIDENO_APIPassDAC.txt", logPath, ex);
            }
            return rStatus;
        }
        public Boolean updateMIDENOPass(string username, string pass)
        {
            // Starts true and is cleared only in the catch, so success means no exception was
            // thrown, even if no row has that username.
            Boolean rStatus = true;
            string strCmd = "";
            DACManager dacM = new DACManager();
            try
            {
                strCmd = "update dbo.MIDENO_API_Info set userpass='" + SqlLiteral.Escape(pass) + "' where username='" + SqlLiteral.Escape(username) + "'";
                // The value returned by ExecuteNonQuery is ignored.
                dacM.ExecuteNonQuery(strCmd, "mideno");

            }
            catch (Exception ex)
            {
                CommonLogger.LogErrorLine("MIDENO_APIPassDAC_SQL.txt", logPath, "update dbo.MIDENO_API_Info set userpass='***' where username='" + SqlLiteral.Escape(username) + "'");
                CommonLogger.LogException("MIDENO_APIPassDAC.txt", logPath, ex);
                rStatus = false;
            }
            return rStatus;
        }
        public string getMIDENOResendUserPass()
        {
            string rStatus = "";
            string strCmd = "";
            DACManager dacM = new DACManager();
            try
            {
                // There is no WHERE or ORDER BY, so the first row the server returns is used.
                strCmd = "select userName, userPass from dbo.MIDENO_API_Info";
                DataTable dt = dacM.RetrieveDataRecords(strCmd, "mideno");
                // Builds "userid=...&password=..." from the first row without URL-encoding; an
                // empty table throws here, and "" is returned after logging.
                rStatus = "userid=" + dt.Rows[0][0].ToString() + "&password=" + dt.Rows[0][1].ToString();
            }
            catch (Exception ex)
            {
                CommonLogger.LogErrorLine("MIDENO_APIPassDAC_SQL.txt", logPath, strCmd);
                CommonLogger.LogException("MIDENO_APIPassDAC.txt", logPath, ex);
            }
            return rStatus;
        }

    }
}
