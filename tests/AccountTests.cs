/*
 * Checks the account lookups against seeded rows. One part reads a client's MT user and password
 * into an APIparam. The other verifies and changes the API password through three data classes,
 * which must all agree on the same stored row.
 */
using Business.Entities;
using Xunit;

namespace MIDENO.Business.Data.Tests
{
    public class AccountTests
    {
        [Fact]
        public void ReadsThePremiumMTAccount()
        {
            // Two clients are seeded, so the lookup must pick c1's own row rather than the first
            // one. Client c9 has no row, so that call is expected to return false.
            Db.Run("DELETE FROM MYPremium.mk_client; INSERT INTO MYPremium.mk_client VALUES ('c1', 'mideno', 'pw1'), ('c2', 'other', 'pw2')");
            MIDENO_APIDAC dac = new MIDENO_APIDAC();
            APIparam param = new APIparam();

            Assert.True(dac.getMTUserPass("c1", param));
            Assert.Equal("mideno", param.MTUser);
            Assert.Equal("pw1", param.MTPass);
            Assert.False(dac.getMTUserPass("c9", param));
        }

        [Fact]
        public void ChecksAndChangesTheAPIPassword()
        {
            Db.Run("DELETE FROM MIDENO_API_Info; INSERT INTO MIDENO_API_Info(username, userpass) VALUES ('api', 'secret')");
            MIDENO_APIPassDAC pass = new MIDENO_APIPassDAC();
            MIDENO_APIDAC api = new MIDENO_APIDAC();
            MIDENO_PushAPIDAC push = new MIDENO_PushAPIDAC();

            Assert.True(api.getMIDENOUserPass("api", "secret"));
            Assert.True(pass.getMIDENOUserPass("api", "secret"));
            Assert.True(push.getMIDENOUserPass("api", "secret"));
            Assert.False(push.getMIDENOUserPass("api", "wrong"));

            // The new password contains an apostrophe, so the update and the later lookups must
            // survive a quote in the value. After the change the old password fails, and the
            // resend string carries the new one verbatim.
            Assert.True(pass.updateMIDENOPass("api", "it's new"));
            Assert.False(api.getMIDENOUserPass("api", "secret"));
            Assert.True(pass.getMIDENOUserPass("api", "it's new"));
            Assert.Equal("userid=api&password=it's new", pass.getMIDENOResendUserPass());
        }
    }
}
