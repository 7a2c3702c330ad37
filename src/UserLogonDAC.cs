/*
 * Stamps UserLogon rows by session id with the server clock. UpdateLastActive refreshes
 * LastActiveDate, and UpdateUserLogout sets LogoutDate and clears isUserOnline.
 */
using System;
using Common.Business.Components;
using Common.Business.Data;

namespace MIDENO.Business.Data
{
    public class UserLogonDAC
    {
        DACManager DACmgt = new DACManager();

        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public void UpdateLastActive(string SessionID)
        {
            string sqlCmd = "UPDATE UserLogon SET LastActiveDate = getDate() WHERE SessionID = '" + EscapeSql(SessionID) + "'";
            try
            {
                // Errors are logged to sessionLog.txt and swallowed, so callers never see a
                // failure. A session id that matches no row changes nothing.
                DACmgt.ExecuteNonQuery(sqlCmd, "mideno");
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("sessionLog.txt", ex);
            }
        }

        public void UpdateUserLogout(string sessionID)
        {
            string sqlCmd = "UPDATE UserLogon SET LogoutDate = getDate(),isUserOnline=0 WHERE SessionID = '" + EscapeSql(sessionID) + "'";
            try
            {
                DACmgt.ExecuteNonQuery(sqlCmd, "mideno");
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("sessionLog.txt", ex);
            }
        }

    }
}
