/*
 * Checks the audit trail. MIDENO_AuditDAC writes session logins, logouts and per-action audit rows
 * tied to a module resolved from a page name. MIDENO_AuditLogDAC reads those rows back for
 * reports. Before each test the constructor reseeds the session, audit and module tables, with one
 * parent module and one page under it.
 */
using System.Data;
using Business.Entities;
using Xunit;

namespace MIDENO.Business.Data.Tests
{
    public class AuditTests
    {
        public AuditTests()
        {
            Db.Run("DELETE FROM MIDENO_SessionLog; DELETE FROM MIDENO_AuditLog; DELETE FROM MIDENO_Module;"
                + "INSERT INTO MIDENO_Module(modid, moduleName, NavigateURL, ParentModuleCode) VALUES (1, 'Broadcast', NULL, NULL), (2, 'New Broadcast', 'Broadcast.aspx', 1)");
        }

        [Fact]
        public void RecordsTheSessionAndItsActions()
        {
            MIDENO_AuditDAC dac = new MIDENO_AuditDAC();
            dac.session_Login(new MIDENO_UserTrail { UserID = "u1", LoginTime = "2026-12-01 09:00:00", SessionID = "s1" });
            dac.session_Logout(new MIDENO_UserTrail { UserID = "u1", LogoutTime = "2026-12-01 10:00:00", SessionID = "s1" });
            // submodule_Select maps the page Broadcast.aspx to its own module, New Broadcast.
            // mainmodule_Select, checked below, maps the same page to the parent, Broadcast.
            MIDENO_UserTrail action = new MIDENO_UserTrail { SessionID = "s1", ActionDate = "2026-12-01 09:10:00", Module = dac.submodule_Select("Broadcast.aspx"), ActionName = "View" };
            dac.auditAction_Insert(action);
            // The same trail object is changed and reused between inserts, yet the rows below show
            // Add, Edit and Map each with their own details, so every insert takes the values
            // present at call time.
            action.ActionName = "Add";
            action.RequiredID = "57";
            dac.auditNew_Insert(action);
            action.ActionName = "Edit";
            action.NewValue = "new";
            action.OldValue = "old";
            dac.auditEdit_Insert(action);
            action.ActionName = "Map";
            action.NewMappingValue = "A,B";
            action.OldMappingValue = "A";
            dac.auditKeywordEdit_Insert(action);

            Assert.Equal("Broadcast", dac.mainmodule_Select("Broadcast.aspx"));
            Assert.Equal("2026-12-01 10:00:00", Db.Value("SELECT DATE_FORMAT(logoutDate, '%Y-%m-%d %H:%i:%s') FROM MIDENO_SessionLog WHERE sessionID = 's1'"));
            // Ordering by action puts Add, Edit and Map first and View last. The Add row ends with
            // an empty field because auditNew_Insert leaves Old_Detail empty.
            DataTable rows = Db.Query("SELECT module, action, New_Detail, Old_Detail FROM MIDENO_AuditLog ORDER BY action");
            Assert.Equal(4, rows.Rows.Count);
            Assert.Equal("New Broadcast|Add|57|", string.Join("|", rows.Rows[0].ItemArray));
            Assert.Equal("New Broadcast|Edit|new|old", string.Join("|", rows.Rows[1].ItemArray));
            Assert.Equal("New Broadcast|Map|A,B|A", string.Join("|", rows.Rows[2].ItemArray));
        }

        [Fact]
        public void ReportsTheAuditLog()
        {
            // Session s0 starts before the queried range, so the date filter below leaves it out,
            // and only s1 belongs to u1 within the range.
            Db.Run("INSERT INTO MIDENO_SessionLog(userID, loginDate, logoutDate, sessionID) VALUES ('u1', '2026-12-01 09:00:00', '2026-12-01 10:00:00', 's1'), ('u2', '2026-12-02 09:00:00', NULL, 's2'), ('u1', '2026-11-01 09:00:00', NULL, 's0');"
                + "INSERT INTO MIDENO_AuditLog(sessionID, actionDate, module, action) VALUES ('s1', '2026-12-01 09:10:00', 'Keyword', 'Add'), ('s1', '2026-12-01 09:20:00', 'Keyword', 'Edit'), ('s2', '2026-12-02 09:10:00', 'User', 'Add')");
            MIDENO_AuditLogDAC dac = new MIDENO_AuditLogDAC();

            // RetrieveData filters by session and by user. User u2 does not own s1, so nothing
            // comes back, while an empty user id applies no user filter.
            Assert.Equal(2, dac.RetrieveData(new MIDENO_AuditLog { SessionID = "s1", UserID = "u1" }).Tables[0].Rows.Count);
            Assert.Equal(0, dac.RetrieveData(new MIDENO_AuditLog { SessionID = "s1", UserID = "u2" }).Tables[0].Rows.Count);
            Assert.Equal(2, dac.RetrieveData(new MIDENO_AuditLog { SessionID = "s1", UserID = "" }).Tables[0].Rows.Count);

            DataTable sessions = dac.RetireveData_simple(new MIDENO_AuditLog { StartDate = "2026-12-01", EndDate = "2026-12-31", UserID = "" }).Tables[0];
            Assert.Equal(2, sessions.Rows.Count);
            // Sessions are expected newest first, so s2 comes before s1.
            Assert.Equal("s2,s1", sessions.Rows[0]["sessionID"] + "," + sessions.Rows[1]["sessionID"]);
            Assert.Single(dac.RetireveData_simple(new MIDENO_AuditLog { StartDate = "2026-12-01", EndDate = "2026-12-31", UserID = "u1" }).Tables[0].Rows);

            Assert.Equal("u1", dac.UserDetail_Select(new MIDENO_AuditLog { SessionID = "s1" }).Rows[0]["userID"]);
            DataTable actions = dac.UserSession_Select(new MIDENO_AuditLog { SessionID = "s1" });
            // A session's actions are numbered from 1 with the latest first, so Edit is 1 and Add
            // is 2.
            Assert.Equal("1 Edit", actions.Rows[0]["No"] + " " + actions.Rows[0]["Action"]);
            Assert.Equal("2 Add", actions.Rows[1]["No"] + " " + actions.Rows[1]["Action"]);
        }
    }
}
