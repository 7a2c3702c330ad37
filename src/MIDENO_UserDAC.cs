/*
 * Reads and writes users in mideno_user through DACManager, with SQL built by concatenation and
 * single quotes doubled by EscapeSql. Lookups rebuild a MIDENO_User from the first matching row
 * and decrypt its stored password with CommonBC.Decrypt. Update, UpdatePassword and CreateNew
 * encrypt the password with CommonBC.Encrypt before writing it. Deletion is soft, setting status
 * to 0: both Find overloads by login id and uid, and the listing queries, skip such rows, while
 * Find(keyid) and IsDuplicateUserID do not. GetAllSQL supplies the base listing query for GetAll
 * and SearchData.
 */
using System;
using System.Data;
using Common.Business.Components;
using Common.Business.Data;
using Business.Entities;

namespace MIDENO.Business.Data
{
    public class MIDENO_UserDAC
    {
        DACManager DACmgt = new DACManager();

        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public MIDENO_User Find(string userid, string password)
        {

            try
            {
                // N'' makes the literal Unicode, and the case-sensitive collation means an id that
                // differs only in letter case does not match. Rows with status 0 are excluded.
                string sqlCmd = "  select * from mideno_user where userid = N'" + EscapeSql(userid) + "' COLLATE SQL_Latin1_General_CP1_CS_AS and status <>0 ";

                DataSet ds = DACmgt.RetrieveDataSet(sqlCmd, "mideno");
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataRow dr = ds.Tables[0].Rows[0];
                    // A NULL in uid, status, datecreated or a Notification column makes its
                    // Convert call throw, which is logged and returns null. NULL text columns
                    // become empty strings.
                    return new MIDENO_User(Convert.ToInt32(dr["uid"]), Convert.ToString(dr["userid"]), Convert.ToString(dr["username"]), CommonBC.Decrypt(Convert.ToString(dr["userpass"])), Convert.ToString(dr["deptcode"]), Convert.ToString(dr["groupid"]), Convert.ToString(dr["email"]), Convert.ToString(dr["mobilephone"]), Convert.ToInt32(dr["status"]), Convert.ToDateTime(dr["datecreated"]), Convert.ToInt16(dr["Notification_montly"]), Convert.ToInt16(dr["Notification_daily"]), Convert.ToInt16(dr["Notification_email"]));
                }
                else
                    return null;

            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("User.txt", ex);
                return null;
            }

        }

        public MIDENO_User FindByUID(string userid, string password)
        {

            try
            {
                // Matches the uid against the quoted text and, like Find, skips rows with status
                // 0.
                string sqlCmd = "select * from mideno_user where uid = N'" + EscapeSql(userid) + "' COLLATE SQL_Latin1_General_CP1_CS_AS and status <>0 ";

                DataSet ds = DACmgt.RetrieveDataSet(sqlCmd, "mideno");
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataRow dr = ds.Tables[0].Rows[0];
                    return new MIDENO_User(Convert.ToInt32(dr["uid"]), Convert.ToString(dr["userid"]), Convert.ToString(dr["username"]), CommonBC.Decrypt(Convert.ToString(dr["userpass"])), Convert.ToString(dr["deptcode"]), Convert.ToString(dr["groupid"]), Convert.ToString(dr["email"]), Convert.ToString(dr["mobilephone"]), Convert.ToInt32(dr["status"]), Convert.ToDateTime(dr["datecreated"]), Convert.ToInt16(dr["Notification_montly"]), Convert.ToInt16(dr["Notification_daily"]), Convert.ToInt16(dr["Notification_email"]));
                }
                else
                    return null;

            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("User.txt", ex);
                return null;
            }

        }

        public MIDENO_User Find(string keyid)
        {

            try
            {
                // No status filter here, so soft-deleted users are still returned.
                string sqlCmd = " select * from mideno_user where uid = '" + EscapeSql(keyid) + "' ";

                DataSet ds = DACmgt.RetrieveDataSet(sqlCmd, "mideno");
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataRow dr = ds.Tables[0].Rows[0];
                    return new MIDENO_User(Convert.ToInt32(dr["uid"]), Convert.ToString(dr["UserID"]), Convert.ToString(dr["UserName"]), CommonBC.Decrypt(Convert.ToString(dr["userpass"])), Convert.ToString(dr["deptcode"]), Convert.ToString(dr["groupid"]), Convert.ToString(dr["email"]), Convert.ToString(dr["mobilephone"]), Convert.ToInt32(dr["Status"]), Convert.ToDateTime(dr["DateCreated"]), Convert.ToInt16(dr["Notification_montly"]), Convert.ToInt16(dr["Notification_daily"]), Convert.ToInt16(dr["Notification_email"]));
                }
                else
                    return null;

            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("User.txt", ex);
                return null;
            }

        }

        public bool IsDuplicateUserID(string UserID)
        {
            try
            {
                // Every row counts, status 0 included, so a deleted user's id stays taken.
                string sqlCmd = "  select userid from mideno_user where userid = '" + EscapeSql(UserID) + "' ";
                
                DataSet ds = DACmgt.RetrieveDataSet(sqlCmd, "mideno");
                if (ds.Tables[0].Rows.Count > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("User.txt", ex);
                // A failed check answers true, so callers treat the id as taken instead of going
                // ahead.
                return true;
            }
        }

        public bool Delete(string id)
        {
            try
            {
                // Each comma-separated entry must parse as an integer: "5, 7" becomes "5,7" and
                // sets status 0 for uid 5 and 7. Null or empty input yields one empty entry. That
                // entry, or any non-numeric one, throws, so nothing is updated and false is
                // returned.
                string[] ids = (id ?? "").Split(',');
                for (int i = 0; i < ids.Length; i++)
                {
                    ids[i] = Int32.Parse(ids[i].Trim()).ToString();
                }
                string sqlCmd = " update mideno_user set status = 0 where uid in (" + String.Join(",", ids) + ")";
                return DACmgt.ExecuteNonQuery(sqlCmd, "mideno");
               
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("user.txt", ex);
                return false;
            }
        }

        public DataSet SearchData(string condition)
        {
            try
            {
                // condition is inserted verbatim after the base WHERE clause and before ORDER BY,
                // so it must be empty or start with a connector such as AND.
                string sqlCmd = GetAllSQL() + condition + " order by mideno_user.userid ";

                return DACmgt.RetrieveDataSet(sqlCmd, "mideno");

            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("user.txt", ex);
                return null;
            }
        }


        public bool Update(MIDENO_User auser)
        {
            string sqlCmd;
            try
            {
                // Status and the notification flags are sent as quoted numbers, and SQL Server
                // converts them back. The password is always rewritten, encrypted from the value
                // held on auser.
                sqlCmd = " update [mideno_user] set  username = '" + EscapeSql(auser.UserName) +
                    "'  ,userpass = '" + CommonBC.Encrypt(auser.UserPass) +
                    "'  ,DeptCode= '" + EscapeSql(auser.DeptCode) +
                    "'  ,email= '" + EscapeSql(auser.Email) +
                    "'  ,mobilephone= '" + EscapeSql(auser.MobilePhone) +
                    "'  ,groupID= '" + EscapeSql(auser.GroupID) +
                    "'  ,Status= '" + Convert.ToInt32(auser.Status) +
                    "'  ,Notification_montly= '" + Convert.ToInt32(auser.Notification_montly) +
                    "'  ,Notification_daily = '" + Convert.ToInt32(auser.Notification_daily) +
                    "'  ,Notification_email = '" + Convert.ToInt32(auser.Notification_email) +
                    "'  where uid = '" + auser.UID + "'";

                // Runs in the same batch right after the update and clears every UserLogon row
                // whose UserID column holds this uid. T-SQL needs no separator between the two
                // statements.
                sqlCmd = sqlCmd + "DELETE FROM [UserLogon] WHERE UserID = '" + auser.UID + "'";

                if (DACmgt.ExecuteNonQuery(sqlCmd, "mideno"))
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
                CommonLogger.LogToFile("User.txt", ex);
                return false;
            }
        }

        public bool UpdatePassword(MIDENO_User auser)
        {
            string sqlCmd;
            try
            {
                // Changes only the password and, unlike Update, leaves the UserLogon rows alone.
                sqlCmd = " update [mideno_user] set  userpass = '" + CommonBC.Encrypt(auser.UserPass) +
                    "'  where uid = '" + auser.UID + "'";

                if (DACmgt.ExecuteNonQuery(sqlCmd, "mideno"))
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
                CommonLogger.LogToFile("User.txt", ex);
                return false;
            }
        }

        public int CreateNew(MIDENO_User user)
        {
            string sqlCmd;

            try
            {
                sqlCmd = " Insert into [MIDENO_User](UserID,userName,userpass, deptcode,groupid,email,mobilephone,status,DateCreated,Notification_montly,Notification_daily,Notification_email)"
                    + "  values ( '" + EscapeSql(user.UserID) + "','" + EscapeSql(user.UserName) + "','"
                    + CommonBC.Encrypt(user.UserPass) + "', '" + EscapeSql(user.DeptCode) + "','"
                    + EscapeSql(user.GroupID) + "','" + EscapeSql(user.Email) + "','" + EscapeSql(user.MobilePhone) + "', '4',getdate(),'"
                    + user.Notification_montly + "','" + user.Notification_daily + "','" + user.Notification_email + "') ";

                // Passes on the id that DACManager reports; -1 marks a failure caught here.
                int returnID = DACmgt.ExecuteNonQueryWithReturnID(sqlCmd, "mideno");

                return returnID;
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("User.txt", ex);
                return -1;
            }
        }

        public DataSet GetAll()
        {
            try
            {
                string sqlCmd = GetAllSQL() + " order by mideno_user.userid ";

                return DACmgt.RetrieveDataSet(sqlCmd, "mideno");

            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("User.txt", ex);
                return null;
            }


        }

        public string GetAllSQL()
        {
            // Any group other than 3 sees users of the groups listed, comma-separated, in its own
            // groupcontrol, split by dbo.Split. Group 3 gets the same limit and also sees only
            // users in the department of the logged-in user, found by matching mySession.LoginID
            // to uid.
            if (mySession.GroupID != "3")
            {
                return " select uid,userid,username,deptcode,mideno_group.groupname,  "
                + " (select case status when 2 then 'Active' when 4 then 'Active' when 1 then 'Disable' when 3 then 'Disable' end)  as statusname, "
                + " (select case  when mideno_user.groupid in (1,2) then 'false' else 'true' end)  as candelete "
                + " from mideno_user "
                + " inner join mideno_group on mideno_user.groupid = mideno_group.groupid "
                + " where status <> 0  "
                + " and mideno_group.groupid in (select * from dbo.Split((select groupcontrol from mideno_group where groupid =  '" + EscapeSql(mySession.GroupID) + "'),',')) ";
            }
            else
            {
                return " select uid,userid,username,deptcode,mideno_group.groupname,  "
               + " (select case status when 2 then 'Active' when 4 then 'Active' when 1 then 'Disable' when 3 then 'Disable' end)  as statusname, "
               + " (select case  when mideno_user.groupid in (1,2) then 'false' else 'true' end)  as candelete "
               + " from mideno_user "
               + " inner join mideno_group on mideno_user.groupid = mideno_group.groupid "
               + " where status <> 0  "
               + " and deptcode=(select deptcode from mideno_user where uid='"
               + EscapeSql(mySession.LoginID) + "') "
               + " and mideno_group.groupid in (select * from dbo.Split((select groupcontrol from mideno_group where groupid =  '" + EscapeSql(mySession.GroupID) + "'),',')) ";
            }
        }
    }
}
