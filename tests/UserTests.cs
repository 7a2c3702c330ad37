/*
 * Tests the user data-access class: creating, finding, updating, password changes, deleting, and
 * listing users limited by the logged-in session. The constructor clears users, groups and logons
 * and seeds three groups, each with a comma list of group ids. The listing test shows a manager
 * session seeing users in groups 2 and 3 but not group 1. Db.LogIn sets the session's group and
 * user before GetAll reads them.
 */
using System;
using System.Data;
using Business.Entities;
using Xunit;

namespace MIDENO.Business.Data.Tests
{
    public class UserTests
    {
        private readonly MIDENO_UserDAC dac = new MIDENO_UserDAC();

        public UserTests()
        {
            Db.Run("DELETE FROM MIDENO_User; DELETE FROM MIDENO_Group; DELETE FROM UserLogon;"
                + "INSERT INTO MIDENO_Group VALUES (1, 'Admin', '1,2,3'), (2, 'Manager', '2,3'), (3, 'Staff', '3')");
        }

        private int Create(string userid, string dept, string group)
        {
            // The password contains a quote, and later checks expect it stored and read back
            // unchanged.
            return dac.CreateNew(new MIDENO_User(0, userid, userid + " name", "pa'ss", dept, group, userid + "@x.my", "0123", 4, DateTime.Now, 1, 0, 1));
        }

        [Fact]
        public void CreatesFindsAndUpdatesUsers()
        {
            int id = Create("Ali", "IT", "3");
            Assert.True(id > 0);
            Assert.True(dac.IsDuplicateUserID("Ali"));
            Assert.False(dac.IsDuplicateUserID("Abu"));

            MIDENO_User user = dac.Find("Ali", "");
            Assert.Equal(id + " pa'ss IT 3 4 1 0 1", user.UID + " " + user.UserPass + " " + user.DeptCode + " " + user.GroupID + " " + user.Status + " " + user.Notification_montly + " " + user.Notification_daily + " " + user.Notification_email);
            // Find matches the user id with case: ali finds nothing.
            Assert.Null(dac.Find("ali", ""));
            Assert.Equal("Ali", dac.FindByUID(id.ToString(), "").UserID);

            Db.Run("INSERT INTO UserLogon(SessionID, UserID) VALUES ('s1', '" + id + "')");
            // The one-argument Find looks up by uid, and it still finds the user after the delete
            // below.
            user = dac.Find(id.ToString());
            user.UserName = "Ali Baba";
            user.Status = 2;
            // Update also removes the user's logon rows, so no session is left.
            Assert.True(dac.Update(user));
            Assert.Null(Db.Value("SELECT SessionID FROM UserLogon"));
            MIDENO_User saved = dac.FindByUID(id.ToString(), "");
            // Update keeps the stored password, and UpdatePassword then changes only the password.
            Assert.Equal("Ali Baba pa'ss 2", saved.UserName + " " + saved.UserPass + " " + saved.Status);
            user.UserPass = "new";
            Assert.True(dac.UpdatePassword(user));
            saved = dac.FindByUID(id.ToString(), "");
            Assert.Equal("Ali Baba new 2", saved.UserName + " " + saved.UserPass + " " + saved.Status);

            // Delete takes a comma-joined uid list; afterwards the two-argument Find no longer
            // returns Ali, while the uid lookup still does.
            Assert.True(dac.Delete(id + "," + Create("Abu", "IT", "3")));
            Assert.Null(dac.Find("Ali", ""));
            Assert.Equal("Ali", dac.Find(id.ToString()).UserID);
        }

        [Fact]
        public void ListsTheUsersOfTheGroupsTheSessionControls()
        {
            int ali = Create("Ali", "IT", "2");
            Create("Abu", "IT", "3");
            Create("Siti", "HR", "3");
            Create("Root", "IT", "1");

            Db.LogIn("2", ali.ToString(), "User.aspx");
            DataTable managed = dac.GetAll().Tables[0];
            Assert.Equal("Abu,Ali,Siti", string.Join(",", Array.ConvertAll(managed.Select(), r => r["userid"])));
            // Ali is the logged-in user; his row shows Active and a false candelete.
            Assert.Equal("Active false", managed.Rows[1]["statusname"] + " " + managed.Rows[1]["candelete"]);
            // SearchData takes a raw SQL condition that begins with and.
            Assert.Single(dac.SearchData(" and deptcode = 'HR'").Tables[0].Rows);

            Db.LogIn("3", ali.ToString(), "User.aspx");
            // The staff session sees only Abu, the IT user in its own group; Siti in HR and Ali in
            // group 2 are left out.
            Assert.Equal("Abu", dac.GetAll().Tables[0].Rows[0]["userid"]);
            Assert.Single(dac.GetAll().Tables[0].Rows);
        }
    }
}
