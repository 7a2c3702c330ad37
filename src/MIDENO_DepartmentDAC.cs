/*
 * Reads and writes department rows, and by department code also sets the status of user and
 * keyword rows in the same database. Deleting a department only changes its status to 0, and the
 * department lists that filter on status 1 then leave it out. Users and keywords are deactivated
 * through their own methods, and nothing here calls them together. Lookups by user id read
 * MIDENO_User, some filtering on the user's status and one on the department's, and the
 * single-value lookups throw when no row matches.
 */
using System;
using System.Data;
using System.Web;
using Business.Entities;
using Common.Business.Data;
using Common.Business.Components;
namespace MIDENO.Business.Data
{
    /// <summary>
    /// Department records in "mideno". Every failure is logged to "Department.txt" and then
    /// rethrown.
    /// </summary>
    public class MIDENO_DepartmentDAC
    {
        private DACManager DACmgt = new DACManager();

        public bool department_chkUnique(MIDENO_Department departDetail)
        {
            try
            {
                // The result is whatever checkUniqueRecord returns for this code in the deptcode
                // column of dbo.MIDENO_Department.
                return DACmgt.checkUniqueRecord("mideno", "dbo.MIDENO_Department", "deptcode", departDetail.DepartCode);
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("Department.txt", ex);
                throw ex;
            }
        }

        public void department_Insert(MIDENO_Department departDetail) 
        {
            try
            {
                // status is not written, so the row gets whatever the table supplies for an
                // omitted column; the lists below show it only when that is 1.
                string sqlStr = "INSERT INTO dbo.MIDENO_Department(deptCode,deptName,description)"
                    + "VALUES ('" + SqlText(departDetail.DepartCode) + "','" + SqlText(departDetail.DepartName) + "','" + SqlText(departDetail.DepartDescription) + "')";

                DACmgt.ExecuteNonQuery(sqlStr, "mideno");
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("Department.txt", ex);
                throw ex;
            }
        }

        public void department_Update(MIDENO_Department departDetail)
        {
            try
            {
                // deptCode is the match key and cannot be changed here; an unknown code updates
                // nothing without error.
                string sqlStr = "UPDATE dbo.MIDENO_Department SET deptName='" + SqlText(departDetail.DepartName) + "',description='" + SqlText(departDetail.DepartDescription) + "' WHERE deptCode='" + SqlText(departDetail.DepartCode) + "'";
                DACmgt.ExecuteNonQuery(sqlStr, "mideno");
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("Department.txt", ex);
                throw ex;
            }
        }

        public void department_Delete(MIDENO_Department departDetail)
        {
            try
            {
                // Soft delete: status 0 removes the department from the status=1 lists and makes
                // department_GetDeptID fail for its users.
                string sqlStr = "UPDATE dbo.MIDENO_Department SET status=0 WHERE deptCode='" + SqlText(departDetail.DepartCode) + "'";
                DACmgt.ExecuteNonQuery(sqlStr, "mideno");
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("Department.txt", ex);
                throw ex;
            }
        }

        public void user_updateInactive(MIDENO_Department departDetail)
        {
            try
            {
                // Status 2 is not 1, so users set here still match the userid lookups below that
                // filter status!=1.
                string sqlStr = "UPDATE dbo.MIDENO_User SET status=2 WHERE deptCode='" + SqlText(departDetail.DepartCode) + "'";
                DACmgt.ExecuteNonQuery(sqlStr, "mideno");
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("Department.txt", ex);
                throw ex;
            }
        }

        public void keyword_updateInactive(MIDENO_Department departDetail)
        {
            try
            {
                // Keywords of the department are marked inactive with status 0, as departments
                // are.
                string sqlStr = "UPDATE dbo.MIDENO_Keyword SET status=0 WHERE deptCode='" + SqlText(departDetail.DepartCode) + "'";
                DACmgt.ExecuteNonQuery(sqlStr, "mideno");
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("Department.txt", ex);
                throw ex;
            }
        }

        public DataTable department_GetDeptCodeList()
        {
            try
            {
                string sqlStr = "";
                sqlStr = "SELECT deptID, deptCode,deptName FROM  dbo.MIDENO_Department WHERE status=1";
                // GroupID values 1, 8 and 13 see every active department; any other group sees
                // only departments on user rows whose uid equals the session's LoginID.
                if (mySession.GroupID != "1" && mySession.GroupID != "8" && mySession.GroupID != "13")
                {
                    sqlStr += " and deptcode in (select deptcode from mideno_user where uid = '" + SqlText(mySession.LoginID) + "') ";
                }
                
                sqlStr += " order by deptcode";

                DataTable dt = DACmgt.RetrieveDataRecords(sqlStr, "mideno");

                return dt;
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("Department.txt", ex);
                throw ex;
            }
        }

        public DataTable department_GetAvailDeptCodeList()
        {
            try
            {
                string sqlStr = "";
                sqlStr = "SELECT deptCode FROM  dbo.MIDENO_Department WHERE status=1";

                DataTable dt = DACmgt.RetrieveDataRecords(sqlStr, "mideno");

                return dt;
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("Department.txt", ex);
                throw ex;
            }
        }

        public string department_GetDeptCodeList(string userid)
        {
            try
            {
                // Returns the first deptCode among the user's rows whose status is not 1; with no
                // such row Rows[0] throws, and the exception is logged and rethrown.
                string sqlStr = "SELECT deptCode FROM  dbo.MIDENO_User WHERE status!=1 AND uid='" + SqlText(userid) + "'";

                DataTable dt = DACmgt.RetrieveDataRecords(sqlStr, "mideno");

                return dt.Rows[0][0].ToString();

            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("Department.txt", ex);
                throw ex;
            }
        }

        public string department_GetDeptID(string userid)
        {
            try
            {
                // Succeeds only while the user's department is active; a deleted department or
                // unknown user leaves no row and Rows[0] throws.
                string sqlStr = "SELECT d.deptId FROM  dbo.MIDENO_User u JOIN MIDENO_Department d ON u.deptCode=d.deptCode WHERE d.status=1 AND u.uid='" + SqlText(userid) + "'";
                DataTable dt = DACmgt.RetrieveDataRecords(sqlStr, "mideno");

                return dt.Rows[0][0].ToString();

            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("Department.txt", ex);
                throw ex;
            }
        }

        public DataTable department_GetAvailDeptCodeList(string userid)
        {
            try
            {
                // Same filter as the string overload, but returns the whole table, so no match
                // gives an empty table instead of an exception.
                string sqlStr = "SELECT deptCode FROM  dbo.MIDENO_User WHERE status!=1 AND uid='" + SqlText(userid) + "'";

                DataTable dt = DACmgt.RetrieveDataRecords(sqlStr, "mideno");

                return dt;
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("Department.txt", ex);
                throw ex;
            }
        }

        public DataTable department_GetDeptNameList(MIDENO_Department departDetail)
        {
            try
            {
                string sqlStr = "SELECT deptName FROM  dbo.MIDENO_Department WHERE status=1";
                // An empty DepartCode returns all active names; a null one also passes this test
                // and, through SqlText, filters on deptCode=''.
                if (departDetail.DepartCode != "")
                {
                    sqlStr += " AND deptCode='" + SqlText(departDetail.DepartCode) + "'";
                }

                DataTable dt = DACmgt.RetrieveDataRecords(sqlStr, "mideno");

                return dt;
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("Department.txt", ex);
                throw ex;
            }
        }

        public DataTable department_GetDeptList(MIDENO_Department departDetail)
        {
            try
            {

                // Column aliases serve as display headings, so callers see 'Department Code',
                // 'Department Name' and 'Description'.
                string sqlStr = "SELECT deptCode as 'Department Code', deptName as 'Department Name', description as 'Description' FROM dbo.MIDENO_Department WHERE status=1";

                // Code and name filters combine with AND, each skipped when empty.
                if (departDetail.DepartCode != "")
                {
                    sqlStr += " AND deptCode='" + SqlText(departDetail.DepartCode) + "'";
                }

                if (departDetail.DepartName != "")
                {
                    sqlStr += " AND deptName='" + SqlText(departDetail.DepartName) + "'";
                }
                sqlStr += " order by deptCode";
                DataTable dt = DACmgt.RetrieveDataRecords(sqlStr, "mideno");

                return dt;
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("Department.txt", ex);
                throw ex;
            }
        }

        private static string SqlText(object value)
        {
            // Doubling single quotes keeps the value inside its literal; null becomes an empty
            // string.
            return Convert.ToString(value).Replace("'", "''");
        }
    }
}
