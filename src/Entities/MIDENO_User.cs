/*
 * User account record. The constructor copies its thirteen arguments one to one into the
 * properties. The setters stay public, so any value can change afterwards, and there is no
 * parameterless constructor.
 */
using System;

namespace Business.Entities
{
    public class MIDENO_User
    {
        public MIDENO_User(int uid, string userid, string username, string userpass, string deptcode, string groupid, string email, string mobilephone, int status, DateTime datecreated, short notification_montly, short notification_daily, short notification_email)
        {
            UID = uid;
            UserID = userid;
            UserName = username;
            UserPass = userpass;
            DeptCode = deptcode;
            GroupID = groupid;
            Email = email;
            MobilePhone = mobilephone;
            Status = status;
            DateCreated = datecreated;
            Notification_montly = notification_montly;
            Notification_daily = notification_daily;
            Notification_email = notification_email;
        }

        public int UID { get; set; }
        public string UserID { get; set; }
        public string UserName { get; set; }
        public string UserPass { get; set; }
        public string DeptCode { get; set; }
        /// <summary>
        /// GroupID is text here while MIDENO_Group.GroupID is an int, so matching the two needs a
        /// conversion.
        /// </summary>
        public string GroupID { get; set; }
        public string Email { get; set; }
        public string MobilePhone { get; set; }
        public int Status { get; set; }
        public DateTime DateCreated { get; set; }
        /// <summary>
        /// The three notification values are shorts copied as given; nothing limits them to 0 or 1.
        /// </summary>
        public short Notification_montly { get; set; }
        public short Notification_daily { get; set; }
        public short Notification_email { get; set; }
    }
}
