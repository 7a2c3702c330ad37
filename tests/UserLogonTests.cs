/*
 * Checks that the logon data-access class changes only the session it is given. Marking s-1 active
 * and then logged out sets its last-active time to now, fills its logout date and clears its
 * online flag, while s-2 keeps its seeded values.
 */
using System;
using System.Data;
using Xunit;

namespace MIDENO.Business.Data.Tests
{
    public class UserLogonTests
    {
        [Fact]
        public void MarksTheSessionActiveThenLoggedOut()
        {
            Db.Run("DELETE FROM UserLogon; INSERT INTO UserLogon(SessionID, UserID, LastActiveDate, isUserOnline) VALUES ('s-1', '5', '2020-01-01', 1), ('s-2', '6', '2020-01-01', 1)");
            UserLogonDAC dac = new UserLogonDAC();

            dac.UpdateLastActive("s-1");
            dac.UpdateUserLogout("s-1");

            DataTable rows = Db.Query("SELECT SessionID, LastActiveDate, LogoutDate, isUserOnline FROM UserLogon ORDER BY SessionID");
            Assert.True((DateTime)rows.Rows[0]["LastActiveDate"] > DateTime.Now.AddMinutes(-5));
            Assert.False(rows.Rows[0].IsNull("LogoutDate"));
            Assert.Equal("0", rows.Rows[0]["isUserOnline"].ToString());
            Assert.Equal(new DateTime(2020, 1, 1), rows.Rows[1]["LastActiveDate"]);
            Assert.True(rows.Rows[1].IsNull("LogoutDate"));
        }
    }
}
