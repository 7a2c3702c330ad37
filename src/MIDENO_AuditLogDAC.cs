/*
 * Reads audit history for reporting: sessions within a date range, the actions of one session, and
 * the user and times of a session. Queries filter or join MIDENO_SessionLog and MIDENO_AuditLog by
 * sessionID through a shared DACManager on "mideno". Errors are rethrown, and the two DataSet
 * methods first log them to AuditLog.txt.
 */
using System;
using System.Linq;
using Business.Entities;
using Common.Business.Data;
using System.Data;
using Common.Business.Components;

namespace MIDENO.Business.Data
{
    public class MIDENO_AuditLogDAC
    {
        DACManager DACmgt = new DACManager();

        public DataSet RetrieveData(MIDENO_AuditLog auditLog)
        {
            try
            {
                string sqlCmd = "";
                // The comma join on sessionID is limited to one session; each audit action of that
                // session comes back with the session's userID.
                sqlCmd = "select s.userID, s.sessionID, a.actionDate, a.module, a.New_Detail, a.Old_Detail, a.action from dbo.MIDENO_SessionLog as s, dbo.MIDENO_AuditLog as a where s.sessionID = a.sessionID and s.sessionID = '" + SqlLiteral.Escape(auditLog.SessionID) + "' ";
                // An empty UserID adds no user filter; a null UserID passes this test, and because
                // Escape returns null, which concatenates as empty text, it adds userID = ''.
                if (auditLog.UserID != "")
                    sqlCmd += " AND s.userID = '" + SqlLiteral.Escape(auditLog.UserID) + "'";

                DataSet search = DACmgt.RetrieveDataSet(sqlCmd, "mideno");
                return search;
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("AuditLog.txt", ex);
                throw ex;
            }
        }


        public DataSet RetireveData_simple(MIDENO_AuditLog auditLog)
        {
            try
            {
                string sqlCmd = "";
                // rank() numbers sessions from the newest login down, and ties share a number: two
                // logins at the same time both get 1 and the next gets 3. BETWEEN includes both
                // bounds.
                sqlCmd = "select rank() over(order by loginDate desc) as 'No', userID, loginDate, logoutDate,sessionID from MIDENO_SessionLog WHERE loginDate between '" + SqlLiteral.Escape(auditLog.StartDate) + "' AND '" + SqlLiteral.Escape(auditLog.EndDate) + "'";
                if (auditLog.UserID != "")
                    sqlCmd += " AND userID = '" + SqlLiteral.Escape(auditLog.UserID) + "'";

                DataSet search = DACmgt.RetrieveDataSet(sqlCmd, "mideno");
                return search;
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("AuditLog.txt", ex);
                throw ex;
            }
        }

        public DataTable UserDetail_Select(MIDENO_AuditLog auditLog)
        {
            try
            {

                string sqlCommand = "select userID,loginDate, logoutDate from dbo.MIDENO_SessionLog where sessionID='" + SqlLiteral.Escape(auditLog.SessionID) + "'";
                DataTable result = DACmgt.RetrieveDataRecords(sqlCommand, "mideno");
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public DataTable UserSession_Select(MIDENO_AuditLog auditLog)
        {
            try
            {
                // The aliases give the columns their display headings, and the rows are ranked by
                // actionDate from newest down.
                string sqlCommand = "SELECT rank() OVER(ORDER BY actionDate DESC) as 'No',module as 'Module',action as 'Action',actionDate as 'Action DateTime', Old_Detail as 'Old Value', New_Detail as 'New Value'" +
                                        "FROM MIDENO_AuditLog WHERE sessionID='" + SqlLiteral.Escape(auditLog.SessionID) + "'";
                DataTable result = DACmgt.RetrieveDataRecords(sqlCommand, "mideno");
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


    }
}
