/*
 * Reads and writes the request-side tables on the "mideno" connection. getKeyID turns a keyword
 * and shortcode into an active key id. insMOLOG records an incoming message, with its msisdn
 * encrypted inside SQL. The KeywordSelection pair writes a category-1 row for a key and shortcode
 * and checks whether one exists for today. Every method builds its SQL by concatenation, with
 * quotes doubled by EscapeSql, and logs each failure to a per-day file, returning null or false
 * instead of throwing.
 */
using System;
using System.Data;
using Common.Business.Data;
using Common.Business.Components;
using Business.Entities;


namespace MIDENO.Business.Data
{
    public class MIDENO_ReqDAC
    {
        /// <summary>
        /// Read once per process from AppSettings and prefixed verbatim to the MO log insert, so
        /// any statement it holds runs in the same batch just before that insert. SQL Server's
        /// EncryptByKey yields NULL unless the named symmetric key is open in that session.
        /// </summary>
        private static string SQLKey = System.Configuration.ConfigurationManager.AppSettings.Get("SQLKEY");
        DACManager DACmgt = new DACManager();
        /// <summary>
        /// Shared by getKeyID and getDateFromKeywordSelection: each call overwrites it and reads it
        /// at once, so overlapping calls on one instance would replace each other's results.
        /// </summary>
        DataSet ds = new DataSet();

        /// <summary>
        /// Doubles every single quote, so it's becomes it''s inside a quoted SQL literal; null
        /// stays null and concatenates as empty text.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public string getKeyID(string keyword, string shortcode, string moid, string text)
        {
            string sqlCmd;
            try
            {

                sqlCmd = "SELECT keyid from MIDENO_Keyword where keyword ='" + EscapeSql(keyword) + "' AND shortcode = '" + EscapeSql(shortcode) + "' AND status=1";

                ds = DACmgt.RetrieveDataSet(sqlCmd, "mideno");
                // A missing active row is reported by throwing into the catch below, so it is
                // logged and the caller gets null. When several rows match, the first one returned
                // wins.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    return ds.Tables[0].Rows[0][0].ToString();
                }
                else
                {
                    throw new Exception("invalid keyword : " + keyword + " for shortcode :" + shortcode + " , MO Msg is " + text + " and MOID : " + moid);
                }

            }
            catch (Exception ex)
            {
                DateTime currentDate = DateTime.Now;
                // The file name joins year, month and day with no zero padding, so a single-digit
                // month or day takes one character.
                CommonLogger.LogToFile("REQ_MIDENO_DAC" + currentDate.Year.ToString() + currentDate.Month.ToString() + currentDate.Day.ToString() + ".txt", ex);
                return null;
            }
        }

        public bool insMOLOG(MIDENO_REQ Param)
        {
            string sqlCmd;
            try
            {
                sqlCmd = SQLKey + "INSERT INTO MIDENO_MOLOG(keyid, msisdn,telcoid, MOMsg, MOID, MTID,shortcode, FSMOID)VALUES('" + EscapeSql(Param.KeyID) + "',EncryptByKey(Key_GUID('PasswordFieldSymmetricKey'),'" + EscapeSql(Param.Msisdn) + "'),'" + EscapeSql(Param.TelcoID) + "','" + EscapeSql(Param.MoMsg) +
                    "','" + EscapeSql(Param.MOID) + "','" + EscapeSql(Param.MTID) + "','" + EscapeSql(Param.ShortCode) + "','" + EscapeSql(Param.FSMOID) + "')";

                return DACmgt.ExecuteNonQuery(sqlCmd, "mideno");
            }
            catch (Exception ex)
            {
                DateTime currentDate = DateTime.Now;
                CommonLogger.LogToFile("REQ_MIDENO_DAC" + currentDate.Year.ToString() + currentDate.Month.ToString() + currentDate.Day.ToString() + ".txt", ex);
                return false;
            }
        }

        public bool insKeywordSelection(MIDENO_REQ Param)
        {

            string sqlCmd;
            try
            {

                // DateTime.Now becomes text in the current culture's format, so the stored value
                // depends on SQL Server parsing that text. Category is always 1, the value
                // getDateFromKeywordSelection looks for.
                sqlCmd = "INSERT INTO KeywordSelection([KeyID],[Shortcode],[Date],[Category])VALUES('" + EscapeSql(Param.KeyID) + "','" + EscapeSql(Param.ShortCode) + "','" + DateTime.Now + "', 1)";
                return DACmgt.ExecuteNonQuery(sqlCmd, "mideno");
            }
            catch (Exception ex)
            {
                DateTime currentDate = DateTime.Now;
                CommonLogger.LogToFile("REQ_MIDENO_DAC" + currentDate.Year.ToString() + currentDate.Month.ToString() + currentDate.Day.ToString() + ".txt", ex);
                return false;
            }
        }

        public bool getDateFromKeywordSelection(MIDENO_REQ Param)
        {
            Boolean retValue = false;
            string sqlCmd;
            try
            {
                // Style 120 renders getdate() as yyyy-mm-dd hh:mi:ss, and varchar(10) keeps just
                // yyyy-mm-dd, so only rows whose Date equals today at midnight are counted.
                sqlCmd = " SELECT count(1) From KeywordSelection WHERE  Date = convert(varchar(10), getdate(), 120) and keyid='" + EscapeSql(Param.KeyID) + "'and shortcode='" + EscapeSql(Param.ShortCode) + "' and category=1";

                ds = DACmgt.RetrieveDataSet(sqlCmd, "mideno");

                int Count = 0;

                // A count that does not parse leaves Count at 0 and gives false, the same answer
                // as no row or a failed query.
                Int32.TryParse(ds.Tables[0].Rows[0][0].ToString(), out Count);

                if (Count > 0)
                {

                   retValue = true;
                    
                }
                return retValue;
            }
            catch (Exception ex)
            {
                DateTime currentDate = DateTime.Now;
                CommonLogger.LogToFile("REQ_MIDENO_DAC" + currentDate.Year.ToString() + currentDate.Month.ToString() + currentDate.Day.ToString() + ".txt", ex);
                return false;
            }
        }
    }
}
