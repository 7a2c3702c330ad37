/*
 * Writes session and audit-trail records to MIDENO_SessionLog and MIDENO_AuditLog, and resolves
 * page URLs to module names in MIDENO_Module. Each method builds an escaped SQL string from a
 * MIDENO_UserTrail or a page string and runs it through the instance's shared DACManager on the
 * "mideno" connection. session_Login inserts the row that session_Logout later updates by
 * sessionID and userID, and the audit inserts link to it through sessionID. Exceptions are
 * rethrown to the caller.
 */
using System;
using System.Configuration;
using Business.Entities;
using Common.Business.Data;
using System.Data;

namespace MIDENO.Business.Data
{
    public class MIDENO_AuditDAC
    {
        /// <summary>
        /// One DACManager is created per instance and shared by all of its methods.
        /// </summary>
        DACManager DACmgt = new DACManager();
        AppSettingsReader appReader = new AppSettingsReader();

        public void session_Login(MIDENO_UserTrail detail)
        {
            try
            {
                string sqlCmd;
                // LoginTime goes in as its ToString text, so the database must be able to parse
                // that format as a date.
                sqlCmd = "INSERT INTO MIDENO_SessionLog(userID,loginDate,sessionID) VALUES ('" + SqlLiteral.Escape(detail.UserID) + "','" + SqlLiteral.Escape(detail.LoginTime) + "','" + SqlLiteral.Escape(detail.SessionID) + "')";
                DACmgt.ExecuteNonQuery(sqlCmd, "mideno");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void session_Logout(MIDENO_UserTrail detail)
        {
            try
            {
                string sqlCmd;
                // If no row matches both sessionID and userID, nothing changes and no error is
                // raised.
                sqlCmd = "UPDATE MIDENO_SessionLog set logoutDate='" + SqlLiteral.Escape(detail.LogoutTime) + "' WHERE sessionID='" + SqlLiteral.Escape(detail.SessionID) + "' and userID='" + SqlLiteral.Escape(detail.UserID) + "'";
                DACmgt.ExecuteNonQuery(sqlCmd, "mideno");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void auditAction_Insert(MIDENO_UserTrail detail)
        {
            try
            {
                string sqlCmd;
                // The audit inserts differ only in their detail columns: this one fills none,
                // while the others store RequiredID, NewValue/OldValue or the mapping values.
                sqlCmd = "INSERT INTO MIDENO_AuditLog(sessionID,actionDate,module,action) VALUES ('" + SqlLiteral.Escape(detail.SessionID) + "','" + SqlLiteral.Escape(detail.ActionDate) + "','" + SqlLiteral.Escape(detail.Module) + "','" + SqlLiteral.Escape(detail.ActionName) + "')";
                DACmgt.ExecuteNonQuery(sqlCmd, "mideno");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void auditNew_Insert(MIDENO_UserTrail detail)
        {
            try
            {
                string sqlCmd;
                // RequiredID is stored in New_Detail, and Old_Detail is left out.
                sqlCmd = "INSERT INTO MIDENO_AuditLog(sessionID,actionDate,module,action,New_Detail) VALUES ('" + SqlLiteral.Escape(detail.SessionID) + "','" + SqlLiteral.Escape(detail.ActionDate) + "','" + SqlLiteral.Escape(detail.Module) + "','" + SqlLiteral.Escape(detail.ActionName) + "','" + SqlLiteral.Escape(detail.RequiredID) + "')";
                DACmgt.ExecuteNonQuery(sqlCmd, "mideno");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void auditEdit_Insert(MIDENO_UserTrail detail)
        {
            try
            {
                string sqlCmd;
                sqlCmd = "INSERT INTO MIDENO_AuditLog(sessionID,actionDate,module,action,New_Detail, Old_Detail) VALUES ('" + SqlLiteral.Escape(detail.SessionID) + "','" + SqlLiteral.Escape(detail.ActionDate) + "','" + SqlLiteral.Escape(detail.Module) + "','" + SqlLiteral.Escape(detail.ActionName) + "','" + SqlLiteral.Escape(detail.NewValue) + "','" + SqlLiteral.Escape(detail.OldValue) + "')";
                DACmgt.ExecuteNonQuery(sqlCmd, "mideno");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void auditKeywordEdit_Insert(MIDENO_UserTrail detail)
        {
            try
            {
                string sqlCmd;
                // Like auditEdit_Insert, but it stores the mapping values in New_Detail and
                // Old_Detail.
                sqlCmd = "INSERT INTO MIDENO_AuditLog(sessionID,actionDate,module,action,New_Detail, Old_Detail) VALUES ('" + SqlLiteral.Escape(detail.SessionID) + "','" + SqlLiteral.Escape(detail.ActionDate) + "','" + SqlLiteral.Escape(detail.Module) + "','" + SqlLiteral.Escape(detail.ActionName) + "','" + SqlLiteral.Escape(detail.NewMappingValue) + "','" + SqlLiteral.Escape(detail.OldMappingValue) + "')";
                DACmgt.ExecuteNonQuery(sqlCmd, "mideno");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public string submodule_Select(string page)
        {
            try
            {
                string sqlCmd = "";
                sqlCmd = "SELECT moduleName FROM  MIDENO_Module WHERE NavigateURL='" + SqlLiteral.Escape(page) + "'";
                DataTable result = DACmgt.RetrieveDataRecords(sqlCmd, "mideno");
                // Returns the first row's moduleName; when no module has this URL, Rows[0] throws
                // and the exception is rethrown.
                return result.Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public string mainmodule_Select(string page)
        {
            try
            {
                string sqlCmd = "";
                // The subquery finds the parent module code of the page's row; if it returns more
                // than one row, SQL Server raises an error for the = comparison.
                sqlCmd = "SELECT moduleName FROM  MIDENO_Module WHERE modid=(SELECT ParentModuleCode FROM MIDENO_Module where NavigateURL='" + SqlLiteral.Escape(page) + "')";
                DataTable result = DACmgt.RetrieveDataRecords(sqlCmd, "mideno");
                return result.Rows[0][0].ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
