/*
 * Reads and maintains keyword registrations on short codes in the "mideno" database. It covers
 * country and short-code lookups, active keyword lists, lists of keywords free to assign, a
 * cross-department duplicate check, and insert, upsert and soft delete of keyword rows. Every
 * statement is built as SQL text, with text values passed through Escape and numeric ones through
 * Number or NumberList, then run through the shared DACManager. keyword_DeptKeywordList reads
 * keyword groups and hands each one to Keyword_deptKeyword, which fills in the group's keyword and
 * key-id lists. Each public method logs a failure to Keyword.txt and rethrows it.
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
    public  class MIDENO_KeywordDAC
    {

        /// <summary>
        /// Shared by every query in this class; all calls name the "mideno" connection.
        /// </summary>
        DACManager DACmgt = new DACManager();
        AppSettingsReader appReader = new AppSettingsReader();

        /// <summary>
        /// Doubles each single quote so the value can sit between quotes in a SQL literal, e.g.
        /// O'Neil becomes O''Neil. A null comes back as null, which string concatenation turns into
        /// nothing, so the literal becomes ''.
        /// </summary>
        private static string Escape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Parses the text as a 64-bit integer with the invariant culture and writes it back in
        /// canonical form, so only digits with an optional sign reach the SQL; for example " 0042"
        /// becomes "42". Empty or non-numeric text throws FormatException, values beyond the long
        /// range throw OverflowException and null throws ArgumentNullException; callers let these
        /// reach their catch blocks, which log and rethrow.
        /// </summary>
        private static string Number(string value)
        {
            return long.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Normalizes a comma-separated id list one element at a time, e.g. "12, 7" becomes "12,7".
        /// An empty element, as in "12,,7" or after a trailing comma, makes Number throw
        /// FormatException.
        /// </summary>
        private static string NumberList(string value)
        {
            string[] parts = value.Split(',');
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = Number(parts[i]);
            }
            return string.Join(",", parts);
        }

        #region Keyword

        public DataTable GetCountry()
        {
            try
            {
                string strSql = "SELECT DISTINCT Country FROM MIDENO_Shortcode";

                DataTable dt = DACmgt.RetrieveDataRecords(strSql, "mideno");
                return dt;
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("Keyword.txt", ex);
                throw ex;
            }
        }

        public DataTable keyword_genAvailShortCodeList(string country)
        {
            try
            {
                // A null, empty or whitespace country leaves out the WHERE clause, so short codes
                // of every country are returned.
                string condition = string.Empty;
                if (!string.IsNullOrWhiteSpace(country))
                {
                    condition = " WHERE Country = '" + Escape(country) + "'";
                }

                string sql = "SELECT DISTINCT shortcode FROM MIDENO_Shortcode" + condition;
                DataTable dt = DACmgt.RetrieveDataRecords(sql, "mideno");
                return dt;
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("Keyword.txt", ex);
                throw ex;
            }
        }

        public DataTable keyword_genKeywordList(string shortcode)
        {
            try
            {
                // Only active rows (status 1) count, and the short code is compared as a number.
                string sql = "SELECT distinct keyword,keyid from dbo.MIDENO_Keyword where status = 1 and shortcode=" + Number(shortcode);
                DataTable dt = DACmgt.RetrieveDataRecords(sql, "mideno");
                return dt;
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("Keyword.txt", ex);
                throw ex;
            }
        }

        public DataTable keyword_genKeywordList(string deptno, string shortcode)
        {
            string sql;
            try
            {
                // Same active-keyword list, further limited to one department code.
                sql = "SELECT distinct keyword,keyid from dbo.MIDENO_Keyword where status=1 and shortcode = " + Number(shortcode) + " and deptcode='" + 
                    Escape(deptno) + "'";
                DataTable dt = DACmgt.RetrieveDataRecords(sql, "mideno");
                return dt;

            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("Keyword.txt", ex);
                throw ex;
            }
        }

        public DataTable keyword_genAvailKeywordList(MIDENO_Keyword detail)
        {
            string sql;

            try
            {
                // First step: collect the keywords already active on this short code.
                string sqlActiveKeyword = "select distinct keyword from dbo.MIDENO_Keyword where status=1 and shortcode = " + Number(detail.ShortCode);
                string strActiveKeyword = string.Empty;
                DataTable dtActiveKeyword = DACmgt.RetrieveDataRecords(sqlActiveKeyword, "mideno");

                if (dtActiveKeyword.Rows.Count != 0)
                {
                    foreach (DataRow dr in dtActiveKeyword.Rows)
                    {
                        // Each keyword is quoted and escaped; rows AB and CD give 'AB','CD' once
                        // the trailing comma is trimmed.
                        strActiveKeyword += "'" + Escape(dr[0].ToString()) + "',";
                    }

                    strActiveKeyword = strActiveKeyword.TrimEnd(',');
                }
                else
                {
                    // SQL Server rejects an empty IN (), so with no active keyword the list
                    // becomes '', which matches only an empty keyword and leaves every candidate
                    // available.
                    strActiveKeyword = "''";
                }
                // Anti-join over KeywordCode: the left join finds a partner row only when the
                // keyword is in the active list, so b.Keyword IS NULL keeps this short code's
                // codes that are not active. With active 'AB','CD' and KeywordCode holding AB, CD
                // and EF, only EF is returned.
                sql = "select a.keyword from KeywordCode a WITH (NOLOCK) LEFT OUTER JOIN KeywordCode b WITH (NOLOCK) ON a.ShortCode = b.ShortCode AND a.Keyword = b.Keyword AND b.Keyword IN (" + strActiveKeyword + ") WHERE a.ShortCode = " + Number(detail.ShortCode) + " AND b.Keyword IS NULL";
               DataTable dt = DACmgt.RetrieveDataRecords(sql, "mideno");
                return dt;
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("Keyword.txt", ex);
                throw ex;
            }
        }

        /* To genearte all keyword list when user clicks the edit link from list */
        public DataTable keyword_genEditlKeywordList(MIDENO_Keyword detail)
        {
            string sqlAssignedKeyword;
            string sqlActiveKeyword;
            string strActiveKeyword;

            string sql;

            try
            {
                // KeyID is turned into text and read as a comma-separated id list, so a single id
                // and a list in the form Keyword_deptKeyword builds both work; these are the
                // keywords the edited entry already holds.
                sqlAssignedKeyword = "select keyword from dbo.MIDENO_Keyword where keyid IN (" + NumberList(Convert.ToString(detail.KeyID)) + ")";

                sqlActiveKeyword = "select keyword from dbo.MIDENO_Keyword where status = 1 AND shortcode = " + Number(detail.ShortCode);
                strActiveKeyword = "";

                DataTable dtActiveKeyword = DACmgt.RetrieveDataRecords(sqlActiveKeyword, "mideno");

                // Same active-list construction as keyword_genAvailKeywordList, including the ''
                // fallback that keeps the IN list valid.
                if (dtActiveKeyword.Rows.Count != 0)
                {
                    foreach (DataRow dr in dtActiveKeyword.Rows)
                    {
                        strActiveKeyword += "'" + Escape(dr[0].ToString()) + "',";
                    }

                    strActiveKeyword = strActiveKeyword.TrimEnd(',');
                }
                else
                {
                    strActiveKeyword = "''";
                }



                // UNION merges the entry's own keywords with KeywordCode keywords on this short
                // code that have an inactive MIDENO_Keyword row and no active one, and drops
                // duplicates between the two halves. A keyword active on the short code is
                // excluded by the c.keyword IS NULL test unless it belongs to the entry itself.
                sql = sqlAssignedKeyword + @" UNION select distinct a.keyword from KeywordCode a WITH (NOLOCK) INNER JOIN MIDENO_Keyword b WITH (NOLOCK) ON a.ShortCode = b.shortcode AND a.keyword = b.keyword LEFT OUTER JOIN KeywordCode c WITH (NOLOCK) ON a.ShortCode = c.ShortCode AND a.Keyword = c.Keyword AND c.Keyword IN (" + strActiveKeyword + ") where b.status=0 AND a.shortcode=" + Number(detail.ShortCode) + " and c.keyword IS NULL";

                DataTable dt = DACmgt.RetrieveDataRecords(sql, "mideno");
                return dt;
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("Keyword.txt", ex);
                throw ex;
            }
        }

        public DataTable keyword_genAssignedDept(string userid)
        {
            try
            {
                string sql = "select distinct deptcode from dbo.MIDENO_Keyword where status=1";

                // Only an empty string skips the user filter; a null userid still adds it, with an
                // empty uid literal. The subquery is compared with =, so it must yield at most one
                // department per uid, or SQL Server raises an error that is logged and rethrown.
                if (userid != "")
                {
                    sql = sql + " and deptcode=(select deptcode from MIDENO_User where uid='" + Escape(userid) + "')";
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

        public bool keyword_checkDuplicated(MIDENO_Keyword detail)
        {
            try
            {
                bool result;
                // Reports a clash only with other departments: the same department may hold the
                // keyword again, while any active row of another department on the same short code
                // makes the result true.
                string sql = "SELECT CASE WHEN exists(select keyid from dbo.MIDENO_Keyword where deptCode<>'" + Escape(detail.DeptCode) + "' and shortcode="
                    + Number(detail.ShortCode) + " and keyword='" + Escape(detail.Keyword) + "' and status=1)THEN '1' ELSE '0' END";
                DataTable dt = DACmgt.RetrieveDataRecords(sql, "mideno");

                // SELECT CASE always yields exactly one row, so Rows[0] exists and holds '1' or
                // '0'.
                if (dt.Rows[0][0].ToString() == "1")
                {
                    result = true;
                }
                else
                {
                    result = false;
                }

                return result;
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("Keyword.txt", ex);
                throw ex;
            }
        }

        public void keyword_Insert(MIDENO_Keyword detail)
        {
            try 
            {
                // New rows start active (status 1). Price is appended in its default string form
                // without quotes, so that form must read as a SQL number.
                string sql = "INSERT INTO dbo.MIDENO_Keyword(deptCode,shortcode,keyword,description,status, price) VALUES ('" + Escape(detail.DeptCode) + "',"
                + Number(detail.ShortCode) + ",'" + Escape(detail.Keyword) + "','" + Escape(detail.Description) + "',1, " + detail.Price +")";
                DACmgt.ExecuteNonQuery(sql, "mideno");
            }
            catch(Exception ex)
            {
                CommonLogger.LogToFile("Keyword.txt", ex);
                throw ex;
            }
        }

        public void keyword_Delete(MIDENO_Keyword detail)
        {
            try
            {
                // Soft delete: sets status 0 on every row of the department, short code and
                // description group, the grouping keyword_DeptKeywordList shows, so all keywords
                // of the group go inactive together.
                string sql = "update  dbo.MIDENO_Keyword set status=0 where deptcode='" + Escape(detail.DeptCode) + "' and shortcode=" + Number(detail.ShortCode)
                + " and description='" +  Escape(detail.Description) + "'";
                DACmgt.ExecuteNonQuery(sql, "mideno");
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("Keyword.txt", ex);
                throw ex;
            }
        }

        public void keyword_Update(MIDENO_Keyword detail)
        {
            try
            {
                // One batch: if the department already holds this keyword active on the short
                // code, its description and price are updated; otherwise a new active row is
                // inserted. Here Price is sent as a quoted string, unlike in keyword_Insert, and
                // the server converts it to the column type.
                string sql = "if exists(select keyword from dbo.MIDENO_Keyword where deptcode='" + Escape(detail.DeptCode) + "' and shortcode="
                    + Number(detail.ShortCode) + " and keyword='" + Escape(detail.Keyword) + "' and status=1) update dbo.MIDENO_Keyword set description='"
                    + Escape(detail.Description) + "', price = '" + Escape(Convert.ToString(detail.Price)) + "' where status=1 and shortcode=" + Number(detail.ShortCode)
                    + " and deptcode='" + Escape(detail.DeptCode) + "' and keyword='" + Escape(detail.Keyword) + "' else insert into dbo.MIDENO_Keyword(deptCode,shortcode,keyword,description,status,price)values('"
                    + Escape(detail.DeptCode) + "'," + Number(detail.ShortCode) + ",'" + Escape(detail.Keyword) + "','" + Escape(detail.Description) + "',1, '"+ Escape(Convert.ToString(detail.Price)) +"')";
                DACmgt.ExecuteNonQuery(sql, "mideno");
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("Keyword.txt", ex);
                throw ex;
            }
        }

        public DataTable keyword_DeptKeywordList(MIDENO_Keyword detail, bool loadDetail, string userid)
        {
            string sql;
            string strSelect;
            string strKeywordList;

            DataTable dt;

            try
            {
                strSelect = string.Empty;

                // In detail mode an extra empty KeyID column is added; it is column 6 and is
                // filled in the loop below.
                if (loadDetail)
                {
                    strSelect = ", '' as 'KeyID'";
                }

                // Each row is a group of department, short code, description, country and price,
                // and the Keyword column starts empty. The left join keeps keywords whose short
                // code has no MIDENO_Shortcode row, with a null Country.
                sql = "select distinct deptCode as 'Department Code', a.shortcode as 'Short Code', '' as 'Keyword',description as 'Description', Country as 'Country', Price AS 'Price'" + strSelect +
                    " from MIDENO_Keyword a WITH (NOLOCK)  LEFT JOIN MIDENO_ShortCode b WITH (NOLOCK) ON a.shortcode = b.shortcode" +
                    "  where status=1 ";

                if (loadDetail)
                {
                    // Detail mode selects exactly one group and ignores the other filters and
                    // userid.
                    sql = sql + " and deptcode='" + Escape(detail.DeptCode) +
                    "' and a.shortcode=" + Number(detail.ShortCode) + " and description='" + Escape(detail.Description) + "'";
                }
                else
                {
                    // Null counts as not empty here, so a null field adds a filter on an empty
                    // literal, and a null ShortCode makes Number throw.
                    if (detail.DeptCode != string.Empty || detail.Keyword != string.Empty || detail.ShortCode != string.Empty || userid != string.Empty || detail.Country != string.Empty)
                    {
                        sql = sql + " and ";

                        // An explicit department wins over the user's own; userid applies only
                        // when DeptCode is empty.
                        if (detail.DeptCode != string.Empty)
                        {
                            sql = sql + "deptCode='" + Escape(detail.DeptCode) + "' and ";
                        }
                        else if (userid != string.Empty)
                        {
                            sql = sql + "deptCode=(select deptcode from MIDENO_User where uid='" + Escape(userid) + "') and ";
                        }

                        if (detail.Country != string.Empty)
                        {
                            sql = sql + "Country='" + Escape(detail.Country) + "' and ";
                        }

                        if (detail.Keyword != string.Empty)
                        {
                            sql = sql + "keyword='" + Escape(detail.Keyword) + "' and ";
                        }

                        if (detail.ShortCode != string.Empty)
                        {
                            sql = sql + "a.shortcode=" + Number(detail.ShortCode) + " and ";
                        }

                        // Every path into this block appends at least one clause ending in " and
                        // ", so this always cuts a trailing "and " and leaves a space: "status=1
                        // and deptCode='X' and " becomes "status=1  and deptCode='X' ".
                        sql = sql.Remove(sql.Length - 4);
                    }
                }

                dt = DACmgt.RetrieveDataRecords(sql, "mideno");
                strKeywordList = string.Empty;

                // Runs one extra query per group row. Column indexes follow the select list: 0
                // department, 1 short code, 2 keyword, 3 description, and 6 key id in detail mode.
                // A Keyword filter only chooses which groups are listed; column 2 still receives
                // every active keyword of the group.
                foreach (DataRow dr in dt.Rows)
                {
                    dr[2] = Keyword_deptKeyword(dr[0].ToString(), dr[1].ToString(), dr[3].ToString(), out strKeywordList);

                    if (loadDetail)
                    {
                        dr[6] = strKeywordList;
                    }
                }

                return dt;
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("Keyword.txt", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Lists the active keywords of one group and, through keyIdList, their key ids, both
        /// joined by commas in the same row order; rows (5, AB) and (9, CD) give "AB,CD" and "5,9".
        /// With no rows both stay empty. Failures are rethrown without logging, which leaves the
        /// logging to keyword_DeptKeywordList.
        /// </summary>
        private string Keyword_deptKeyword(string dept, string shortcode, string description, out string keyIdList)
        {
            try
            {
                string result = string.Empty;

                keyIdList = string.Empty;

                string sqlCode = "select keyid, keyword from MIDENO_Keyword where status=1 and shortcode=" + Number(shortcode) + " and deptcode='" + Escape(dept) +
                    "' and description='" + Escape(description) + "'";
                DataTable dtCode = DACmgt.RetrieveDataRecords(sqlCode, "mideno");

                if (dtCode.Rows.Count != 0)
                {
                    foreach (DataRow dr in dtCode.Rows)
                    {
                        result = result + dr[1].ToString() + ",";
                        keyIdList = keyIdList + dr[0].ToString() + ",";
                    }

                    result = result.TrimEnd(',');
                    keyIdList = keyIdList.TrimEnd(',');
                }

                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion
    }
}
