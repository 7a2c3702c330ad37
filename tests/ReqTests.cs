/*
 * Checks how an incoming MO message is matched to a keyword and logged. getKeyID returns the key
 * id of an active keyword on the shortcode, or null for an unknown or retired one. insMOLOG then
 * stores the MO under that id, with the number encrypted and the processed flag at 0.
 */
using Business.Entities;
using Xunit;

namespace MIDENO.Business.Data.Tests
{
    public class ReqTests
    {
        [Fact]
        public void TakesInAnMOForAnActiveKeyword()
        {
            Db.Run("DELETE FROM MIDENO_Keyword; DELETE FROM MIDENO_MOLog; INSERT INTO MIDENO_Keyword(keyid, deptCode, shortcode, keyword, status) VALUES (7, 'IT', 32665, 'JOIN', 1), (8, 'IT', 32665, 'OLD', 0)");
            MIDENO_ReqDAC dac = new MIDENO_ReqDAC();

            // The MO id and message text are passed along with the keyword and shortcode; only an
            // active keyword yields an id.
            string keyId = dac.getKeyID("JOIN", "32665", "mo-1", "JOIN news");
            Assert.Equal("7", keyId);
            Assert.True(dac.insMOLOG(new MIDENO_REQ { KeyID = keyId, Msisdn = "60123456789", TelcoID = "1", MoMsg = "JOIN news", MOID = "mo-1", MTID = "mt-1", ShortCode = "32665", FSMOID = "fs-1" }));
            Assert.Equal("7 60123456789 0", Db.Value("SELECT CONCAT(keyid, ' ', CAST(AES_DECRYPT(msisdn, 'PasswordFieldSymmetricKey') AS CHAR), ' ', processedFlag) FROM MIDENO_MOLog WHERE MOID = 'mo-1'"));
        }

        [Fact]
        public void AnUnknownOrRetiredKeywordHasNoKeyID()
        {
            Db.Run("DELETE FROM MIDENO_Keyword; INSERT INTO MIDENO_Keyword(keyid, deptCode, shortcode, keyword, status) VALUES (8, 'IT', 32665, 'OLD', 0)");
            MIDENO_ReqDAC dac = new MIDENO_ReqDAC();
            // An unknown keyword and a status-0 keyword both give null, not an empty string.
            Assert.Null(dac.getKeyID("HELLO", "32665", "mo-2", "HELLO"));
            Assert.Null(dac.getKeyID("OLD", "32665", "mo-3", "OLD"));
        }
    }
}
