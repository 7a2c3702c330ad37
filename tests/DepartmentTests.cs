/*
 * Tests MIDENO_DepartmentDAC: uniqueness checks, inserts and updates, name and code lists, lookups
 * by user uid, and deletion that hides a department while its users and keywords are retired. The
 * constructor clears departments, users and keywords. It then seeds user 5 in IT and user 6 in HR
 * and inserts both departments, so each test starts with two live departments.
 */
using System.Data;
using Business.Entities;
using Xunit;

namespace MIDENO.Business.Data.Tests
{
    public class DepartmentTests
    {
        private readonly MIDENO_DepartmentDAC dac = new MIDENO_DepartmentDAC();

        public DepartmentTests()
        {
            Db.Run("DELETE FROM MIDENO_Department; DELETE FROM MIDENO_User; DELETE FROM MIDENO_Keyword;"
                + "INSERT INTO MIDENO_User(uid, userid, deptcode, groupid, status) VALUES (5, 'ali', 'IT', 3, 2), (6, 'abu', 'HR', 3, 1)");
            // The apostrophe in the description checks that quoting survives the insert.
            dac.department_Insert(new MIDENO_Department { DepartCode = "IT", DepartName = "Tech", DepartDescription = "It's us" });
            dac.department_Insert(new MIDENO_Department { DepartCode = "HR", DepartName = "People", DepartDescription = "" });
        }

        [Fact]
        public void CreatesUpdatesAndListsDepartments()
        {
            Assert.False(dac.department_chkUnique(new MIDENO_Department { DepartCode = "IT" }));
            Assert.True(dac.department_chkUnique(new MIDENO_Department { DepartCode = "FIN" }));
            dac.department_Update(new MIDENO_Department { DepartCode = "HR", DepartName = "Human", DepartDescription = "Staff" });

            DataTable list = dac.department_GetDeptList(new MIDENO_Department { DepartCode = "", DepartName = "" });
            // The list is expected to sort HR before IT and to use display labels such as
            // Department Code for its columns.
            Assert.Equal("HR Human Staff", list.Rows[0]["Department Code"] + " " + list.Rows[0]["Department Name"] + " " + list.Rows[0]["Description"]);
            Assert.Equal(2, list.Rows.Count);
            Assert.Single(dac.department_GetDeptList(new MIDENO_Department { DepartCode = "", DepartName = "Tech" }).Rows);
            // Code and name filters combine, so HR together with the name Tech matches nothing.
            Assert.Empty(dac.department_GetDeptList(new MIDENO_Department { DepartCode = "HR", DepartName = "Tech" }).Rows);
            Assert.Equal("Tech", dac.department_GetDeptNameList(new MIDENO_Department { DepartCode = "IT" }).Rows[0][0]);
            Assert.Equal(2, dac.department_GetDeptNameList(new MIDENO_Department { DepartCode = "" }).Rows.Count);
            Assert.Equal(2, dac.department_GetAvailDeptCodeList().Rows.Count);

            string itId = Db.Value("SELECT deptID FROM MIDENO_Department WHERE deptCode = 'IT'").ToString();
            // Lookups by user take the uid 5, not the login name, and resolve through that user's
            // deptcode.
            Assert.Equal(itId, dac.department_GetDeptID("5"));
            Assert.Equal("IT", dac.department_GetDeptCodeList("5"));
            // Given a uid, the available-code list has one row for user 5 and none for user 6,
            // unlike the call without an argument, which lists both departments.
            Assert.Single(dac.department_GetAvailDeptCodeList("5").Rows);
            Assert.Empty(dac.department_GetAvailDeptCodeList("6").Rows);
        }

        [Fact]
        public void ListsOnlyTheUsersDepartmentOutsideTheAdminGroups()
        {
            // Under group 3 only the user's own department is listed. Under group 8 every live
            // department is listed, sorted by code.
            Db.LogIn("3", "5", "Default.aspx");
            DataTable own = dac.department_GetDeptCodeList();
            Assert.Equal("IT", own.Rows[0]["deptCode"]);
            Assert.Single(own.Rows);

            Db.LogIn("8", "5", "Default.aspx");
            DataTable all = dac.department_GetDeptCodeList();
            Assert.Equal("HR,IT", all.Rows[0]["deptCode"] + "," + all.Rows[1]["deptCode"]);
        }

        [Fact]
        public void DeletingADepartmentHidesItAndRetiresItsUsersAndKeywords()
        {
            Db.Run("INSERT INTO MIDENO_Keyword(deptCode, shortcode, keyword, status) VALUES ('IT', 32665, 'JOIN', 1)");
            MIDENO_Department it = new MIDENO_Department { DepartCode = "IT", DepartName = "", DepartDescription = "" };
            // Retiring the users and keywords takes two further calls after department_Delete. The
            // checks below expect user 5 at status 2 and the keyword at status 0.
            dac.department_Delete(it);
            dac.user_updateInactive(it);
            dac.keyword_updateInactive(it);

            Assert.Single(dac.department_GetDeptList(new MIDENO_Department { DepartCode = "", DepartName = "" }).Rows);
            Assert.Empty(dac.department_GetDeptNameList(it).Rows);
            Assert.Equal("2", Db.Value("SELECT status FROM MIDENO_User WHERE uid = 5").ToString());
            Assert.Equal("0", Db.Value("SELECT status FROM MIDENO_Keyword").ToString());
            // With IT hidden, department_GetDeptID finds no row for user 5 and throws
            // IndexOutOfRangeException rather than returning an empty value.
            Assert.Throws<System.IndexOutOfRangeException>(() => dac.department_GetDeptID("5"));
            // The hidden row still counts for uniqueness, so the code IT cannot be reused.
            Assert.False(dac.department_chkUnique(it));
        }
    }
}
