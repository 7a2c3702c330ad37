/*
 * Exercises the MO processing path and the MT reply path of MIDENO_APIDAC. The first test seeds
 * two MO log rows through MIDENO_ReqDAC and makes one older. It then walks through retrieval, key
 * lookup, status and processed-flag updates, and exception logging. The second test checks that an
 * MT insert is sent as SQL text to a local message queue. It also checks that when the configured
 * queue cannot be reached, the failure is logged without the subscriber's number.
 */
using System;
using System.Configuration;
using System.IO;
using System.Messaging;
using Business.Entities;
using Xunit;

namespace MIDENO.Business.Data.Tests
{
    public class ApiTests
    {
        [Fact]
        public void ProcessesTheOldestUnprocessedMO()
        {
            Db.Run("DELETE FROM MIDENO_MOLog; DELETE FROM MIDENO_ExceptionLogIOD; DELETE FROM MIDENO_Shortcode; INSERT INTO MIDENO_Shortcode(shortcode, Country, category) VALUES (32665, 'MY', '2')");
            MIDENO_ReqDAC req = new MIDENO_ReqDAC();
            Assert.True(req.insMOLOG(new MIDENO_REQ { KeyID = "7", Msisdn = "60123456789", TelcoID = "1", MoMsg = "JOIN news", MOID = "mo-1", MTID = "mt-1", ShortCode = "32665", FSMOID = "fs-1" }));
            // Only the first row exists at this point, so backdating it makes it older than the
            // second row and retrieveMO must return it first.
            Db.Run("UPDATE MIDENO_MOLog SET MODate = '2020-01-01'");
            Assert.True(req.insMOLOG(new MIDENO_REQ { KeyID = "8", Msisdn = "60111111111", TelcoID = "2", MoMsg = "STOP", MOID = "mo-2", MTID = "mt-2", ShortCode = "32665", FSMOID = "fs-2" }));
            MIDENO_APIDAC dac = new MIDENO_APIDAC();
            APIparam mo = new APIparam();

            Assert.True(dac.retrieveMO(mo));
            Assert.Equal("60123456789", mo.Msisdn);
            // The message comes back form-encoded: the space in JOIN news becomes a plus.
            Assert.Equal("JOIN+news", mo.MOmsg);
            Assert.Equal("fs-1", mo.MOID);
            // retrieveMO put fs-1 into MOID. getKeyID then overwrites MOID with mo-1 and fills
            // FSMOID, so the two fields swap meaning between these calls.
            Assert.True(dac.getKeyID(mo));
            Assert.Equal(7, mo.KeyID);
            Assert.Equal("mo-1", mo.MOID);
            Assert.Equal("fs-1", mo.FSMOID);
            Assert.Equal("2", dac.getCategoryFromShortCode(mo.Shortcode));

            // Copying FSMOID back into MOID is what lets the status and flag updates reach the row
            // that the check below reads by FSMOID = fs-1.
            mo.MOID = mo.FSMOID;
            mo.MOStatus = "DONE";
            Assert.True(dac.updateMOStatus(mo));
            Assert.True(dac.updateMOProcessedFlag(mo));
            Assert.Equal("DONE 1", Db.Query("SELECT CONCAT(status, ' ', processedFlag) FROM MIDENO_MOLog WHERE FSMOID = 'fs-1'").Rows[0][0]);
            // Once fs-1 is marked processed, the next retrieval is expected to move on to the
            // second MO.
            Assert.True(dac.retrieveMO(mo));
            Assert.Equal("60111111111", mo.Msisdn);

            mo.MTStatus = "E101";
            Assert.True(dac.insertExceptionlog(mo));
            Assert.Equal("60111111111 E101", Db.Query("SELECT CONCAT(CAST(AES_DECRYPT(msisdn, 'PasswordFieldSymmetricKey') AS CHAR), ' ', errorCode) FROM MIDENO_ExceptionLogIOD").Rows[0][0]);
        }

        [Fact]
        public void QueuesTheMTReplyInsert()
        {
            MessageQueue queue = new MessageQueue(@".\private$\mideno_insert");
            queue.Formatter = new XmlMessageFormatter(new[] { typeof(string) });
            if (MessageQueue.Exists(queue.Path))
            {
                queue.Purge();
            }
            MIDENO_APIDAC dac = new MIDENO_APIDAC();

            // An empty message still returns true but is expected to queue nothing: only one
            // message arrives below, and the following receive times out.
            Assert.True(dac.insertMTlog(new APIparam { KeyID = 7, Shortcode = "32665", Msisdn = "60123456789", MTmsg = "", MOID = "mo-1" }));
            Assert.True(dac.insertMTlog(new APIparam { KeyID = 7, Shortcode = "32665", Msisdn = "60123456789", TelcoID = "1", MTmsg = "Welcome", MTPrice = "0.50", MTID = "mt-9", MTStatus = "OK", MOID = "mo-1", FSMOID = "fs-1" }));

            Message message = queue.Receive(TimeSpan.FromSeconds(10));
            Assert.Equal("MIDENO_INSERT", message.Label);
            string sql = (string)message.Body;
            Assert.Contains("insert into MIDENO_MTLog_Daily", sql);
            Assert.Contains("'Welcome'", sql);
            Assert.Contains("'60123456789'", sql);
            Assert.Throws<MessageQueueException>(() => queue.Receive(TimeSpan.FromSeconds(1)));

            // With the queue out of reach, the failed insert is logged without the key and the number.
            string config = Path.Combine(Path.GetTempPath(), "mideno-unreachable-queue.config");
            // Writes a copy of the configuration file with the sqlPath value swapped for an
            // unreachable host, so that only the child domain sees the change.
            File.WriteAllText(config, File.ReadAllText(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile).Replace(ConfigurationManager.AppSettings["sqlPath"], @"nohost\private$\mideno_insert"));
            string log = Path.Combine(ConfigurationManager.AppSettings["errLogPath"], "MIDENO_APIDAC_SQL.txt");
            File.Delete(log);
            // A separate AppDomain is used because ConfigurationManager reads settings from the
            // domain's own configuration file. The child domain loads the altered copy, runs
            // QueueWelcome, and hands its result back through SetData.
            AppDomain domain = AppDomain.CreateDomain("unreachable queue", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            domain.DoCallBack(QueueWelcome);
            Assert.False((bool)domain.GetData("queued"));
            AppDomain.Unload(domain);
            string logged = File.ReadAllText(log);
            Assert.Contains("insert into MIDENO_MTLog_Daily", logged);
            Assert.DoesNotContain("60123456789", logged);
            Assert.DoesNotContain("OPEN SYMMETRIC KEY", logged);
        }

        /// <summary>
        /// Runs inside the child domain. It is static so that DoCallBack can invoke it without an
        /// instance of the test class.
        /// </summary>
        private static void QueueWelcome()
        {
            AppDomain.CurrentDomain.SetData("queued", new MIDENO_APIDAC().insertMTlog(new APIparam { KeyID = 7, Shortcode = "32665", Msisdn = "60123456789", TelcoID = "1", MTmsg = "Welcome", MOID = "mo-1" }));
        }
    }
}
