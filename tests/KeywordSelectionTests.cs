/*
 * Checks that the three data classes record a keyword selection per key and shortcode and report
 * whether one exists for today. As the asserts show, a row written through one class is not found
 * by the other classes' lookups.
 */
using Business.Entities;
using Xunit;

namespace MIDENO.Business.Data.Tests
{
    public class KeywordSelectionTests
    {
        [Fact]
        public void RecordsTodaysSelectionPerCategory()
        {
            Db.Run("DELETE FROM KeywordSelection");
            MIDENO_APIDAC api = new MIDENO_APIDAC();
            MIDENO_PushAPIDAC push = new MIDENO_PushAPIDAC();
            MIDENO_ReqDAC req = new MIDENO_ReqDAC();
            APIparam apiParam = new APIparam { KeyID = 7, Shortcode = "32665" };
            MIDENO_PushAPI pushParam = new MIDENO_PushAPI { Keyword = "7", ShortCode = "32665" };
            MIDENO_REQ reqParam = new MIDENO_REQ { KeyID = "7", ShortCode = "32665" };

            Assert.False(api.getDateFromKeywordSelection(apiParam));
            Assert.True(api.insKeywordSelection(apiParam));
            Assert.True(api.getDateFromKeywordSelection(apiParam));
            // The selection written through MIDENO_APIDAC is not found by the push or request
            // lookups, so each class sees only its own entries.
            Assert.False(push.getDateFromKeywordSelection(pushParam));
            Assert.False(req.getDateFromKeywordSelection(reqParam));

            Assert.True(push.insKeywordSelection(pushParam));
            Assert.True(push.getDateFromKeywordSelection(pushParam));
            Assert.True(req.insKeywordSelection(reqParam));
            Assert.True(req.getDateFromKeywordSelection(reqParam));
            Assert.False(req.getDateFromKeywordSelection(new MIDENO_REQ { KeyID = "8", ShortCode = "32665" }));
            // Backdating every row makes the same lookup return false, so only a selection dated
            // today counts.
            Db.Run("UPDATE KeywordSelection SET Date = '2020-01-01'");
            Assert.False(api.getDateFromKeywordSelection(apiParam));
        }
    }
}
