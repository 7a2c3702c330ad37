/*
 * Tests groups and their module rights. The constructor reseeds three groups, two top-level
 * modules each with one page under it, and user 5 in group 2. Each group carries a comma list, and
 * group 2's list 2,3 decides which groups it sees. Rights builds the DataSet that
 * MIDENO_GroupModuleMatrixDAC.CreateNew takes, always for group 2. Menus and page access are then
 * read back after Db.LogIn.
 */
using System;
using System.Data;
using System.Linq;
using Business.Entities;
using Xunit;

namespace MIDENO.Business.Data.Tests
{
    public class GroupTests
    {
        public GroupTests()
        {
            Db.Run("DELETE FROM MIDENO_Group; DELETE FROM MIDENO_Module; DELETE FROM MIDENO_GroupModuleMatrix; DELETE FROM MIDENO_User;"
                + "INSERT INTO MIDENO_Group VALUES (1, 'Admin', '1,2,3'), (2, 'Manager', '2,3'), (3, 'Staff', '3');"
                + "INSERT INTO MIDENO_Module(modid, moduleName, NavigateURL, ParentModuleCode) VALUES (1, 'Broadcast', NULL, NULL), (2, 'New Broadcast', 'Broadcast.aspx', 1), (3, 'Report', NULL, NULL), (4, 'MO Report', 'MOReport.aspx', 3);"
                + "INSERT INTO MIDENO_User(uid, userid, groupid, status) VALUES (5, 'ali', 2, 2)");
        }

        /// <summary>
        /// Arguments come in triples of module id, read flag and write flag. For example, Rights(1,
        /// true, true, 3, true, false) gives two rows for group 2: module 1 read and write, and
        /// module 3 read only. A count that is not a multiple of three throws at the last index.
        /// </summary>
        private static DataSet Rights(params object[] modidReadWrite)
        {
            DataTable table = new DataTable();
            table.Columns.Add("GroupID", typeof(int));
            table.Columns.Add("ModID", typeof(int));
            table.Columns.Add("ReadFlag", typeof(bool));
            table.Columns.Add("WriteFlag", typeof(bool));
            for (int i = 0; i < modidReadWrite.Length; i += 3)
            {
                table.Rows.Add(2, modidReadWrite[i], modidReadWrite[i + 1], modidReadWrite[i + 2]);
            }
            DataSet set = new DataSet();
            set.Tables.Add(table);
            return set;
        }

        [Fact]
        public void ListsAndFindsGroups()
        {
            MIDENO_GroupDAC dac = new MIDENO_GroupDAC();
            new MIDENO_GroupModuleMatrixDAC().CreateNew(Rights(1, true, true, 3, true, false));

            Assert.Equal(3, dac.GetAll().Tables[0].Rows.Count);
            DataTable manager = dac.GetAll("2").Tables[0];
            // GetAll with a group id returns one row per group with its granted module names
            // comma-joined. An empty id lists all three groups.
            Assert.Equal("Manager Broadcast,Report", manager.Rows[0]["groupname"] + " " + manager.Rows[0]["modulename"]);
            Assert.Single(manager.Rows);
            Assert.Equal(3, dac.GetAll("").Tables[0].Rows.Count);
            Assert.Equal("Staff", dac.Find("3").GroupName);
            // Find returns null, not an empty group, for an unknown id.
            Assert.Null(dac.Find("9"));
        }

        [Fact]
        public void ListsOnlyTheGroupsTheSessionsGroupControls()
        {
            Db.LogIn("2", "5", "Default.aspx");
            DataTable groups = new MIDENO_GroupDAC().GetAllByAccess().Tables[0];
            // Group 2 sees only the groups in its list 2,3, so Admin is left out.
            Assert.Equal("2,3", groups.Rows[0]["groupid"] + "," + groups.Rows[1]["groupid"]);
            Assert.Equal(2, groups.Rows.Count);
        }

        [Fact]
        public void StoresModuleRightsAndBuildsTheMenus()
        {
            MIDENO_GroupModuleMatrixDAC dac = new MIDENO_GroupModuleMatrixDAC();
            Assert.True(dac.CreateNew(Rights(1, true, false, 3, false, false)));
            // Calling CreateNew again for the same group replaces its rights rather than adding to
            // them. Only the second set, module 1 writable and module 3 read-only, is stored.
            Assert.True(dac.CreateNew(Rights(1, true, true, 3, true, false)));
            DataTable stored = Db.Query("SELECT modid, readflag, writeflag FROM MIDENO_GroupModuleMatrix ORDER BY modid");
            Assert.Equal("1 1 1,3 1 0", string.Join(",", stored.Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray.Select(Convert.ToInt32)))));

            Db.LogIn("2", "5", "Default.aspx");
            DataSet all = dac.GetAllWithRelation();
            // Both top-level modules have a null parent, and the ParentChild relation links each
            // of them to its pages.
            Assert.Equal(2, all.Tables["generalmodule"].Select("parentmodulecode IS NULL").Length);
            Assert.Equal("New Broadcast", all.Tables["generalmodule"].Rows[0].GetChildRows("ParentChild")[0]["moduleName"]);
            Assert.Contains("<generalmodules>", all.GetXml());

            // GetAll given the uid 5 lists the menu for that user's group in parent-then-child
            // order.
            DataTable menu = dac.GetAll("5").Tables["generalmodule"];
            Assert.Equal("Broadcast,New Broadcast,Report,MO Report", string.Join(",", menu.Rows.Cast<DataRow>().Select(r => r["moduleName"])));
        }

        [Fact]
        public void GrantsThePageOfTheCurrentRequestItsModulesRights()
        {
            MIDENO_GroupModuleMatrixDAC dac = new MIDENO_GroupModuleMatrixDAC();
            dac.CreateNew(Rights(1, true, false, 3, true, true));
            bool read, write;

            // Access is resolved from the page of the current request. Broadcast.aspx sits under
            // module 1, so it takes module 1's read-only right.
            Db.LogIn("2", "5", "Broadcast.aspx");
            dac.GetAccess(out read, out write);
            Assert.True(read);
            Assert.False(write);

            Db.LogIn("2", "5", "MOReport.aspx");
            dac.GetAccess(out read, out write);
            Assert.True(read && write);

            // Group 3 has no rows in the matrix, so both flags come back false.
            Db.LogIn("3", "5", "MOReport.aspx");
            dac.GetAccess(out read, out write);
            Assert.False(read || write);
        }
    }
}
