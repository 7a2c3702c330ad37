/*
 * Checks the filter lists behind report screens, using one seeding of shortcodes, keywords spread
 * over two departments and countries, bulk exception rows, and both the archive and daily bulk
 * logs. The meaning of -1 and of empty values differs from one list to another, as the cases below
 * show.
 */
using Business.Entities;
using Xunit;

namespace MIDENO.Business.Data.Tests
{
    public class ReportTests
    {
        [Fact]
        public void FillsTheReportFilters()
        {
            Db.Run("DELETE FROM MIDENO_Keyword; DELETE FROM MIDENO_Shortcode; DELETE FROM MIDENO_ExceptionLogBulk; DELETE FROM MIDENO_BulkLog; DELETE FROM MIDENO_BulkLog_Daily;"
                + "INSERT INTO MIDENO_Shortcode(shortcode, Country) VALUES (32665, 'MY'), (36828, 'SG');"
                + "INSERT INTO MIDENO_Keyword(deptCode, shortcode, keyword, status) VALUES ('IT', 32665, 'JOIN', 1), ('HR', 32665, 'STOP', 1), ('HR', 36828, 'INFO', 1);"
                + "INSERT INTO MIDENO_ExceptionLogBulk(shortcode, keyword, deptCode) VALUES ('32665', 'JOIN', 'IT'), ('36828', 'INFO', 'HR');"
                + "INSERT INTO MIDENO_BulkLog VALUES ('OLD1', 'IT'); INSERT INTO MIDENO_BulkLog_Daily(campaignCode, deptCode) VALUES ('NEW1', 'IT'), ('NEW2', 'HR')");
            MIDENO_ReportDAC dac = new MIDENO_ReportDAC();

            // Country All with an empty shortcode gives both HR keywords across the two countries.
            Assert.Equal(2, dac.Report_genMOKeywordList(new MIDENO_Report { Shortcode = "", DeptCode = "HR", Country = "All" }).Rows.Count);
            // In the MO keyword list, department -1 matches nothing, even with country ALL.
            Assert.Empty(dac.Report_genMOKeywordList(new MIDENO_Report { Shortcode = "", DeptCode = "-1", Country = "ALL" }).Rows);
            // Shortcode 32665 and country MY narrow HR down to STOP.
            Assert.Equal("STOP", dac.Report_genMOKeywordList(new MIDENO_Report { Shortcode = "32665", DeptCode = "HR", Country = "MY" }).Rows[0][0]);
            // Here -1 stands for any department, so both keywords on 32665 come back.
            Assert.Equal(2, dac.Report_genKeywordList(new MIDENO_Report { Shortcode = "32665", DeptCode = "-1", Country = "MY" }).Rows.Count);
            // An empty shortcode and country return no rows.
            Assert.Empty(dac.Report_genKeywordList(new MIDENO_Report { Shortcode = "", DeptCode = "-1", Country = "" }).Rows);
            // HR gives its two keywords; department -1 gives all three.
            Assert.Equal(2, dac.Report_genBulkKeywordList(new MIDENO_Report { DeptCode = "HR" }).Rows.Count);
            Assert.Equal(3, dac.Report_genBulkKeywordList(new MIDENO_Report { DeptCode = "-1" }).Rows.Count);
            // Lists keywords found in exception rows; -1 for both shortcode and department returns
            // both logged keywords.
            Assert.Equal(2, dac.Report_genBulkExKeywordList(new MIDENO_Report { Shortcode = "-1", DeptCode = "-1" }).Rows.Count);
            Assert.Equal("INFO", dac.Report_genBulkExKeywordList(new MIDENO_Report { Shortcode = "36828", DeptCode = "HR" }).Rows[0][0]);
            // IsArchive 1 reads MIDENO_BulkLog, and 0 reads the daily table.
            Assert.Equal("OLD1", dac.Report_genBulkCampaignList(new MIDENO_Report { IsArchive = "1", DeptCode = "-1" }).Rows[0][0]);
            Assert.Equal("NEW2", dac.Report_genBulkCampaignList(new MIDENO_Report { IsArchive = "0", DeptCode = "HR" }).Rows[0][0]);
            Assert.Equal("32665", dac.Report_genBulkExShortcodeList(new MIDENO_Report { DeptCode = "IT" }).Rows[0][0]);
            // Lists shortcodes from the exception rows; -1 returns both.
            Assert.Equal(2, dac.Report_genBulkExShortcodeList(new MIDENO_Report { DeptCode = "-1" }).Rows.Count);
        }
    }
}
