/*
 * Drives the push API data-access class through sender checks and bulk logging. It seeds a member
 * account, an active and a retired IT keyword and the IT department, then checks the lookups. It
 * then writes a daily bulk-log row, updates that row with the send result and records an exception
 * row from the same message object.
 */
using Business.Entities;
using Xunit;

namespace MIDENO.Business.Data.Tests
{
    public class PushAPITests
    {
        [Fact]
        public void ChecksTheSenderAndLogsTheBulkMessage()
        {
            Db.Run("DELETE FROM bulkSMS.gen_member; DELETE FROM MIDENO_Keyword; DELETE FROM MIDENO_Department; DELETE FROM MIDENO_BulkLog_Daily; DELETE FROM MIDENO_ExceptionLogBulk;"
                + "INSERT INTO bulkSMS.gen_member VALUES ('acme', 'x', 'secret');"
                + "INSERT INTO MIDENO_Keyword(keyid, deptCode, shortcode, keyword, status) VALUES (7, 'IT', 32665, 'JOIN', 1), (8, 'IT', 32665, 'OLD', 0);"
                + "INSERT INTO MIDENO_Department(deptID, deptCode) VALUES (3, 'IT')");
            MIDENO_PushAPIDAC dac = new MIDENO_PushAPIDAC();

            // The password must match the member row exactly.
            Assert.True(dac.chkUser("acme", "secret"));
            Assert.False(dac.chkUser("acme", "wrong"));
            // Returns the keyid of an active keyword; the status-0 keyword gives 0.
            Assert.Equal(7, dac.chkKeyword("JOIN", "IT"));
            Assert.Equal(0, dac.chkKeyword("OLD", "IT"));
            // Returns the department id, or 0 for an unknown code.
            Assert.Equal(3, dac.CheckDepartment("IT"));
            Assert.Equal(0, dac.CheckDepartment("XX"));

            MIDENO_PushAPI message = new MIDENO_PushAPI { DeptCode = "IT", CampaignID = "C1", Msisdn = "60123456789", Keyword = "7", Text = "Hi, it's today", Priority = "1", Type = "0", UserID = "acme", Password = "secret", GroupID = "g", Status = "NEW", ShortCode = "32665" };
            // The returned id is the key UpdateBulkLog needs to find the row again.
            int id = dac.InsertBulkLog(message, true);
            Assert.True(id > 0);
            message.MTID = "991";
            message.Status = "SENT";
            dac.UpdateBulkLog(message, id);
            // The msisdn is stored encrypted and decrypted here in SQL; the apostrophe in the text
            // must come back unchanged.
            Assert.Equal("60123456789|Hi, it's today|991|SENT", string.Join("|", Db.Query("SELECT CAST(AES_DECRYPT(msisdn, 'PasswordFieldSymmetricKey') AS CHAR), MTMessage, mtid, status FROM MIDENO_BulkLog_Daily WHERE id = " + id).Rows[0].ItemArray));

            message.Status = "E201";
            // The message's Status is what ends up as the exception row's error code.
            Assert.True(dac.insBulkExceptionLog(message));
            Assert.Equal("60123456789 E201", Db.Value("SELECT CONCAT(CAST(AES_DECRYPT(msisdn, 'PasswordFieldSymmetricKey') AS CHAR), ' ', errorcode) FROM MIDENO_ExceptionLogBulk"));
        }
    }
}
