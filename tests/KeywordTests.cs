/*
 * Exercises the keyword data-access class against the database. xUnit builds a new instance for
 * each test, so the constructor runs before every test. It wipes the keyword, shortcode,
 * keyword-code and user tables, then reseeds two shortcodes in different countries, four keyword
 * codes and user 5 in IT. The tests insert keywords through the DAC, then check lookups, duplicate
 * checks, the per-department grouped list and edits, reading tables directly through Db where the
 * DAC has no getter.
 */
using System.Data;
using Business.Entities;
using Xunit;

namespace MIDENO.Business.Data.Tests
{
    public class KeywordTests
    {
        /// <summary>
        /// Each test gets its own DAC, because xUnit creates a fresh class instance per test.
        /// </summary>
        private readonly MIDENO_KeywordDAC dac = new MIDENO_KeywordDAC();

        public KeywordTests()
        {
            Db.Run("DELETE FROM MIDENO_Keyword; DELETE FROM MIDENO_Shortcode; DELETE FROM KeywordCode; DELETE FROM MIDENO_User;"
                + "INSERT INTO MIDENO_Shortcode(shortcode, Country) VALUES (32665, 'MY'), (36828, 'SG');"
                + "INSERT INTO KeywordCode VALUES (32665, 'JOIN'), (32665, 'NEWS'), (32665, 'STOP'), (36828, 'JOIN');"
                + "INSERT INTO MIDENO_User(uid, userid, deptcode, status) VALUES (5, 'ali', 'IT', 2)");
        }

        /// <summary>
        /// Builds a keyword on shortcode 32665 with price 0.5 and an empty country; empty strings
        /// passed here let the list calls below span every department.
        /// </summary>
        private static MIDENO_Keyword Keyword(string dept, string keyword, string description)
        {
            return new MIDENO_Keyword { DeptCode = dept, ShortCode = "32665", Keyword = keyword, Description = description, Price = 0.5m, Country = "" };
        }

        [Fact]
        public void AssignsAndListsKeywords()
        {
            // The apostrophe in the description must survive storage, because the same text is
            // later used as a filter for the detail list.
            dac.keyword_Insert(Keyword("IT", "JOIN", "News's service"));
            dac.keyword_Insert(Keyword("IT", "NEWS", "News's service"));
            dac.keyword_Insert(Keyword("HR", "STOP", "Opt out"));

            // Two rows, one for each seeded shortcode country, MY and SG.
            Assert.Equal(2, dac.GetCountry().Rows.Count);
            Assert.Equal("36828", dac.keyword_genAvailShortCodeList("SG").Rows[0][0].ToString());
            // An empty country returns both shortcodes.
            Assert.Equal(2, dac.keyword_genAvailShortCodeList("").Rows.Count);
            // All three keywords sit on 32665, whichever department holds them.
            Assert.Equal(3, dac.keyword_genKeywordList("32665").Rows.Count);
            Assert.Single(dac.keyword_genKeywordList("HR", "32665").Rows);
            // User 5 is in IT, so that uid gives IT; an empty uid lists both IT and HR.
            Assert.Equal("IT", dac.keyword_genAssignedDept("5").Rows[0][0]);
            Assert.Equal(2, dac.keyword_genAssignedDept("").Rows.Count);
            // True when another department already holds the keyword: JOIN belongs to IT, so HR
            // asking for it is a duplicate, while IT itself is not.
            Assert.True(dac.keyword_checkDuplicated(Keyword("HR", "JOIN", "")));
            Assert.False(dac.keyword_checkDuplicated(Keyword("IT", "JOIN", "")));

            // Rows are grouped per department: IT's two keywords are joined as JOIN,NEWS, the
            // country MY comes from the shortcode table, and the price is shown with two decimals.
            DataTable list = dac.keyword_DeptKeywordList(Keyword("", "", ""), false, "");
            Assert.Equal(2, list.Rows.Count);
            DataRow it = list.Select("[Department Code] = 'IT'")[0];
            Assert.Equal("JOIN,NEWS MY 0.50", it["Keyword"] + " " + it["Country"] + " " + it["Price"]);
            // With the detail flag, IT's row for that description carries its key ids joined by
            // commas, which the edit list then takes as input.
            DataTable detail = dac.keyword_DeptKeywordList(Keyword("IT", "", "News's service"), true, "");
            string ids = detail.Rows[0]["KeyID"].ToString();
            Assert.Equal(2, ids.Split(',').Length);
            Assert.Equal(2, dac.keyword_genEditlKeywordList(new MIDENO_Keyword { KeyID = ids, ShortCode = "32665" }).Rows.Count);
            // Passing uid 5 limits the list to that user's department, so only IT is left.
            Assert.Single(dac.keyword_DeptKeywordList(new MIDENO_Keyword { DeptCode = "", Keyword = "", ShortCode = "", Country = "" }, false, "5").Rows);
        }

        [Fact]
        public void UpdatingAKeywordChangesItOrAssignsItAnew()
        {
            dac.keyword_Insert(Keyword("IT", "JOIN", "News"));
            MIDENO_Keyword changed = Keyword("IT", "JOIN", "Daily news");
            changed.Price = 1.25m;
            // Updating a keyword that IT already holds changes its description and price in place.
            dac.keyword_Update(changed);
            Assert.Equal("Daily news 1.25", Db.Value("SELECT CONCAT(description, ' ', price) FROM MIDENO_Keyword WHERE keyword = 'JOIN'"));
            // IT does not hold NEWS yet, so this update adds a new active row, giving two rows
            // with status 1.
            dac.keyword_Update(Keyword("IT", "NEWS", "Daily news"));
            Assert.Equal(2, Db.Query("SELECT keyid FROM MIDENO_Keyword WHERE status = 1").Rows.Count);

            // With JOIN and NEWS taken, STOP is the only seeded code on 32665 still free.
            Assert.Equal("STOP", dac.keyword_genAvailKeywordList(Keyword("", "", "")).Rows[0][0]);
            // Deleting by department and description removes both IT keywords, which frees all
            // three codes.
            dac.keyword_Delete(Keyword("IT", "", "Daily news"));
            Assert.Empty(dac.keyword_genKeywordList("32665").Rows);
            Assert.Equal(3, dac.keyword_genAvailKeywordList(Keyword("", "", "")).Rows.Count);
            Assert.Equal(2, dac.keyword_genEditlKeywordList(new MIDENO_Keyword { KeyID = Db.Value("SELECT MIN(keyid) FROM MIDENO_Keyword").ToString(), ShortCode = "32665" }).Rows.Count);
        }
    }
}
