/*
 * Builds the option lists for report filters. It lists keywords by short code, department and
 * country, bulk keywords, exception-log keywords and short codes, and bulk campaign codes from the
 * archive or the daily log. A DeptCode of "-1" means no department filter, a Shortcode of "-1"
 * means no filter when listing exception keywords, and a Country of "ALL" in any casing means no
 * country filter in Report_genMOKeywordList. WHERE clauses are assembled from pieces, and their
 * leading or trailing connector is cut by position. Failures are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Business.Entities;
using System.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Common.Business.Data;
using Common.Business.Components;
using System.Web.UI.WebControls;

namespace MIDENO.Business.Data
{
    public  class MIDENO_ReportDAC
    {

        /// <summary>
        /// Shared by all queries; each one runs against "mideno".
        /// </summary>
        DACManager DACmgt = new DACManager();
        AppSettingsReader appReader = new AppSettingsReader();

        /// <summary>
        /// Doubles single quotes for use inside a quoted SQL literal; null stays null and
        /// concatenates as nothing.
        /// </summary>
        private static string Escape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Rewrites an integer string in invariant canonical form, e.g. "+07" becomes "7". Empty or
        /// non-numeric text throws FormatException, which the callers log and rethrow.
        /// </summary>
        private static string Number(string value)
        {
            return long.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        #region Report
        public DataTable Report_genMOKeywordList(MIDENO_Report detail)
        {
            try
            {
                string sql = "";
                string condition = string.Empty;

                // Each piece starts with " and ", so the first one can be cut by position below.
                if (!string.IsNullOrWhiteSpace(detail.Shortcode))
                {
                    condition = condition + " and a.Shortcode = " + Number(detail.Shortcode);
                }

                if (detail.DeptCode != "-1")
                {
                    condition = condition + " and a.deptcode ='" + Escape(detail.DeptCode) + "' ";
                }

                // Country must not be null, since ToUpper would throw and the error would be
                // logged and rethrown. Any casing of ALL skips the filter.
                if (detail.Country.ToUpper() != "ALL")
                {
                    condition = condition + " and c.Country = '" + Escape(detail.Country) + "'";
                }

                if (!string.IsNullOrWhiteSpace(condition))
                {
                    // Substring(4) drops " and" and keeps the space after it: " and a.Shortcode =
                    // 5" becomes " a.Shortcode = 5".
                    condition = " where " + condition.Substring(4);
                }
                else
                {
                    // With no filter at all, the query is narrowed to short code -1 instead of
                    // listing every keyword; Country here holds the ALL value.
                    condition = " where c.Country = '" + Escape(detail.Country) + "' and a.Shortcode = -1";
                }
                
                sql = "select distinct a.keyword from dbo.MIDENO_Keyword a WITH (NOLOCK) LEFT JOIN MIDENO_Shortcode c WITH (NOLOCK) ON a.Shortcode = c.Shortcode " + condition;

                DataTable dt = DACmgt.RetrieveDataRecords(sql, "mideno");
                return dt;
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("Keyword.txt", ex);
                throw ex;
            }
        }

        public DataTable Report_genKeywordList(MIDENO_Report detail)
        {
            try
            {
                string condition = string.Empty;

                // Unlike Report_genMOKeywordList, a blank Country, not ALL, means no country
                // filter.
                if (!string.IsNullOrWhiteSpace(detail.Country))
                {
                    condition = condition + " AND c.Country = '" + Escape(detail.Country) + "'";
                }

                if (!string.IsNullOrWhiteSpace(detail.Shortcode))
                {
                    condition = condition + " AND a.Shortcode = " + Number(detail.Shortcode);
                }
                else
                {
                    // A blank short code becomes a filter on -1, so condition is never empty and
                    // the check below always adds WHERE.
                    condition += " AND a.Shortcode = -1";
                }

                if (detail.DeptCode != "-1")
                {
                    condition = condition + " AND a.DeptCode = '" + Escape(detail.DeptCode) + "'";
                }

                if (!string.IsNullOrWhiteSpace(condition))
                {
                    // Same cut as in Report_genMOKeywordList: " AND a.Shortcode = 5" becomes "
                    // a.Shortcode = 5".
                    condition = " where " + condition.Substring(4);
                }

                string sql = "SELECT DISTINCT a.keyword, a.keyid " +
                        " FROM dbo.MIDENO_Keyword a " +
                        " LEFT JOIN MIDENO_Shortcode as c ON a.shortcode = c.ShortCode "+condition;

                DataTable dt = DACmgt.RetrieveDataRecords(sql, "mideno");
                return dt;
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("Keyword.txt", ex);
                throw ex;
            }
        }

        public DataTable Report_genBulkKeywordList(MIDENO_Report detail)
        {
            try
            {
                string sql = "";
                if (detail.DeptCode != "-1")
                {
                    sql = "select distinct keyword from dbo.MIDENO_Keyword where deptcode='" + Escape(detail.DeptCode) + "'";
                }
                else
                {
                    sql = "select distinct keyword from dbo.MIDENO_Keyword";
                }
                DataTable dt = DACmgt.RetrieveDataRecords(sql, "mideno");
                return dt;
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("Keyword.txt", ex);
                throw ex;
            }
        }

        public DataTable Report_genBulkExKeywordList(MIDENO_Report detail)
        {
            try
            {
                string sql = "select distinct keyword from dbo.MIDENO_ExceptionLogBulk";

                // Here both filters use "-1" to mean no filter, and the short code is compared as
                // quoted text, not through Number.
                if (detail.Shortcode != "-1" || detail.DeptCode != "-1")
                {
                    sql = sql + " where";

                    if (detail.Shortcode != "-1")
                    {
                        sql = sql + " shortcode='" + Escape(detail.Shortcode) + "' and";
                    }

                    if (detail.DeptCode != "-1")
                    {
                        sql = sql + " deptcode='" + Escape(detail.DeptCode) + "' and";
                    }

                    // Each piece ends with " and", so removing the last four characters drops
                    // exactly that: " where shortcode='5' and" becomes " where shortcode='5'".
                    sql = sql.Remove(sql.Length - 4);
                }

                DataTable dt = DACmgt.RetrieveDataRecords(sql, "mideno");
                return dt;
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("Keyword.txt", ex);
                throw ex;
            }
        }

        public DataTable Report_genBulkCampaignList(MIDENO_Report detail)
        {
            try
            {
                string sql = "";
                // Only "1" reads the archive table MIDENO_BulkLog; any other value, null included,
                // reads the daily table that MIDENO_PushAPIDAC.InsertBulkLog writes to.
                if (detail.IsArchive == "1")
                {
                    if (detail.DeptCode == "-1")
                    {
                       sql= "select distinct(campaignCode) from dbo.MIDENO_BulkLog";
                    }
                    else
                    {
                        sql = "select distinct(campaignCode) from dbo.MIDENO_BulkLog where deptcode = '" + Escape(detail.DeptCode) + "'";
                    }
                }
                else
                {
                    if (detail.DeptCode == "-1")
                    {
                        sql = "select distinct(campaignCode) from dbo.MIDENO_BulkLog_daily";
                    }
                    else
                    {
                        sql = "select distinct(campaignCode) from dbo.MIDENO_BulkLog_daily where deptcode = '" + Escape(detail.DeptCode) + "'";
                    }
                }
               
                DataTable dt = DACmgt.RetrieveDataRecords(sql, "mideno");
                return dt;
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("campaignCode.txt", ex);
                throw ex;
            }
        }

        public DataTable Report_genBulkExShortcodeList(MIDENO_Report detail)
        {
            try
            {

                string sql = "select distinct shortcode from dbo.MIDENO_ExceptionLogBulk";

                // Lists the short codes recorded in the bulk exception log, limited to one
                // department unless DeptCode is "-1".
                if (detail.DeptCode != "-1")
                {
                    sql = sql + " where deptcode='" + Escape(detail.DeptCode) + "'";
                }

                DataTable dt = DACmgt.RetrieveDataRecords(sql, "mideno");
                return dt;
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("Keyword.txt", ex);
                throw ex;
            }
        }

        #endregion
    }

}
