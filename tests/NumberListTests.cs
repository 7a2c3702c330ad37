/*
 * Tests the block-number and whitelist data-access classes, with the push API's block check
 * reading the same block list. The constructor clears both lists and the user table, then seeds
 * user 5, whose username Admin the selects return in their userID column. Inserts return a
 * positive id that grows with each row, or 0 when the number is already listed. Deletes report
 * success as a boolean.
 */
using System.Data;
using Business.Entities;
using Xunit;

namespace MIDENO.Business.Data.Tests
{
    public class NumberListTests
    {
        public NumberListTests()
        {
            Db.Run("DELETE FROM MIDENO_BlockNoList; DELETE FROM MIDENO_Whitelist; DELETE FROM MIDENO_User; INSERT INTO MIDENO_User(uid, userid, username, status) VALUES (5, 'admin', 'Admin', 2)");
        }

        [Fact]
        public void BlocksAndUnblocksNumbers()
        {
            MIDENO_BlockNoDAC dac = new MIDENO_BlockNoDAC();
            MIDENO_PushAPIDAC push = new MIDENO_PushAPIDAC();

            // The returned id is positive and rises with the next insert.
            int first = dac.blockNo_Insert(new MIDENO_BlockNo { PhoneNo = "60123456789", Remark = "spam", UserID = "5" });
            Assert.True(first > 0);
            Assert.True(dac.blockNo_Insert(new MIDENO_BlockNo { PhoneNo = "60111111111", Remark = "asked", UserID = "5" }) > first);
            // isBlockList reads the same table, so the push path sees a new entry at once.
            Assert.True(push.isBlockList("60123456789"));
            Assert.False(push.isBlockList("60199999999"));

            DataTable all = dac.blockNo_Select(new MIDENO_BlockNo()).Tables[0];
            Assert.Equal(2, all.Rows.Count);
            // userID holds the username joined from MIDENO_User, not the stored uid 5.
            Assert.Equal("Admin", all.Rows[0]["userID"]);
            // Filtering on PhoneNo narrows the result to that one row.
            DataTable one = dac.blockNo_Select(new MIDENO_BlockNo { PhoneNo = "60111111111" }).Tables[0];
            Assert.Equal("60111111111 asked", one.Rows[0]["phoneNumber"] + " " + one.Rows[0]["Remark"]);

            // Delete works by phone number, and only that number leaves the list.
            Assert.True(dac.blockNo_Delete("60123456789"));
            Assert.False(push.isBlockList("60123456789"));
            Assert.True(push.isBlockList("60111111111"));
        }

        [Fact]
        public void KeepsTheWhitelist()
        {
            MIDENO_WhitelistDAC dac = new MIDENO_WhitelistDAC();
            int first = dac.Whitelist_Insert(new MIDENO_Whitelist { PhoneNo = "60123456789", Telco = "Maxis", Remark = "vip", ModifiedBY = 5 });
            int second = dac.Whitelist_Insert(new MIDENO_Whitelist { PhoneNo = "60111111111", Telco = "Celcom", Remark = "staff", ModifiedBY = 5 });
            int third = dac.Whitelist_Insert(new MIDENO_Whitelist { PhoneNo = "60122222222", Telco = "Maxis", Remark = "", ModifiedBY = 5 });
            Assert.True(first > 0 && second > first && third > second);

            // Edit rewrites every field of the row with the given ID.
            dac.Whitelist_Edit(new MIDENO_Whitelist { ID = first, PhoneNo = "60133333333", Telco = "Digi", Remark = "moved", ModifiedBY = 5 });
            // Both filters match on part of the value: 333 and Di find the edited 60133333333 on
            // Digi.
            DataTable found = dac.Whitelist_Select(new MIDENO_Whitelist { PhoneNo = "333", Telco = "Di" }).Tables[0];
            Assert.Equal("60133333333 moved Admin", found.Rows[0]["phoneNumber"] + " " + found.Rows[0]["Remark"] + " " + found.Rows[0]["userID"]);
            Assert.Equal(3, dac.Whitelist_Select(new MIDENO_Whitelist()).Tables[0].Rows.Count);
            // Counts the rows holding the number; passing an id leaves that row out, so a record
            // being edited does not count against itself (1 without the id, 0 with it).
            Assert.Equal(1, dac.Whitelist_Unique("60111111111"));
            Assert.Equal(0, dac.Whitelist_Unique("60111111111", second.ToString()));

            Assert.True(dac.Whitelist_Delete(first));
            // Takes a comma-joined id list and removes all of them in one call.
            Assert.True(dac.Whitelist_DeleteItems(second + "," + third));
            Assert.Empty(dac.Whitelist_Select(new MIDENO_Whitelist()).Tables[0].Rows);
        }

        [Fact]
        public void ANumberAlreadyListedIsNotAddedAgain()
        {
            MIDENO_BlockNoDAC block = new MIDENO_BlockNoDAC();
            MIDENO_WhitelistDAC white = new MIDENO_WhitelistDAC();
            Assert.True(block.blockNo_Insert(new MIDENO_BlockNo { PhoneNo = "60123456789", Remark = "spam", UserID = "5" }) > 0);
            // A repeat number returns 0 and adds no second row.
            Assert.Equal(0, block.blockNo_Insert(new MIDENO_BlockNo { PhoneNo = "60123456789", Remark = "again", UserID = "5" }));
            Assert.Single(block.blockNo_Select(new MIDENO_BlockNo()).Tables[0].Rows);

            int id = white.Whitelist_Insert(new MIDENO_Whitelist { PhoneNo = "60123456789", Telco = "Maxis", Remark = "vip", ModifiedBY = 5 });
            int other = white.Whitelist_Insert(new MIDENO_Whitelist { PhoneNo = "60111111111", Telco = "Maxis", Remark = "", ModifiedBY = 5 });
            // The whitelist refuses a repeat number the same way, returning 0.
            Assert.Equal(0, white.Whitelist_Insert(new MIDENO_Whitelist { PhoneNo = "60123456789", Telco = "Digi", Remark = "again", ModifiedBY = 5 }));
            // Editing another row onto a listed number leaves that row unchanged; Msisdn is stored
            // encrypted, so the check decrypts it in SQL.
            white.Whitelist_Edit(new MIDENO_Whitelist { ID = other, PhoneNo = "60123456789", Telco = "Digi", Remark = "taken", ModifiedBY = 5 });
            Assert.Equal("60111111111", Db.Value("SELECT CAST(AES_DECRYPT(Msisdn, 'PasswordFieldSymmetricKey') AS CHAR) FROM MIDENO_Whitelist WHERE ID = " + other));
            // After the refused insert and the refused edit, only one row holds the number.
            Assert.Equal(1, white.Whitelist_Unique("60123456789"));
        }
    }
}
