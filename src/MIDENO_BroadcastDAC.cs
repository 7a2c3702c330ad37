/*
 * Builds SQL text for broadcast events and their phone recipients and hands it to DACManager,
 * either as a non-query or as a query returning a DataTable. broadcast_Insert returns the entity
 * with EventID and NewFileName filled from the new identity, and that event id is the key every
 * other method takes. Phone numbers are written and read through SQL templates from application
 * settings, with the dbKey setting run first in the same batch. Text goes through SqlText and most
 * ids through SqlNumber before being spliced in, and every failure is rethrown to the caller.
 */
using System;
using System.Data;
using System.Configuration;
using System.Globalization;
using Business.Entities;
using Common.Business.Data;
using Common.Business.Components;
namespace MIDENO.Business.Data
{
    /// <summary>
    /// Data access for broadcast events and their recipient phone numbers, all run against the
    /// "mideno" connection.
    /// </summary>
    public class MIDENO_BroadcastDAC
    {
        private DACManager DACmgt = new DACManager();
        /// <summary>
        /// Supplies the dbKey, db_encryptmsisdn and db_decryptmsisdn settings; GetValue throws if a
        /// key is absent from the configuration.
        /// </summary>
        private AppSettingsReader appReader = new AppSettingsReader();

        public MIDENO_Broadcast broadcast_Insert(MIDENO_Broadcast detail)
        {
            try
            {
                string eventid = "";
                string newFilename = "";

                // broadcastType is '1' only when BroadcastMethod is exactly "phone" and '2' for
                // anything else, including null; eventStatus starts at '0'. SCOPE_IDENTITY() in
                // the same batch returns the identity this INSERT produced as the result's single
                // cell.
                string sqlStr = "INSERT INTO MIDENO_BroadcastEvent(eventdate,deptCode,campaignCode,broadcastMsg,orgFilename,broadcastType,languageType,msgType,eventStatus,adHocUserID,paramCount,Groups) "
                                   + "VALUES('" + SqlText(detail.BroadcastTime) + "','" + SqlText(detail.DepartmentCode) + "','" + SqlText(detail.CampaginCode) + "','" + SqlText(detail.MessageContent) + "','" + SqlText(detail.OrgFileName) +"'," 
                                   + "'" + (detail.BroadcastMethod == "phone" ? "1" : "2") + "','" + SqlText(detail.MessageLanguage) + "','" + SqlText(detail.MessageOption) + "','0','" + SqlText(detail.UserID) + "',"+SqlNumber(detail.ParamCount)+",'"+SqlText(detail.Group)+"');SELECT SCOPE_IDENTITY();";

                DataTable dt = DACmgt.RetrieveDataRecords(sqlStr, "mideno");

                // An identity of 57 gives EventID "57" and NewFileName "57.zip"; the name is set
                // only on the entity here, and reaches the row only through broadcastFile_Update.
                eventid = dt.Rows[0][0].ToString();
                newFilename = eventid + ".zip";

                detail.EventID = eventid;
                detail.NewFileName = newFilename;

                return detail;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void broadcast_Update(MIDENO_Broadcast detail)
        {
            try
            {
                // Department, user id and Groups keep their inserted values, and eventStatus goes
                // back to 0. Unlike the insert, languageType and msgType pass through SqlNumber,
                // so a non-numeric MessageLanguage or MessageOption throws FormatException before
                // any SQL runs.
                string sqlStr = "UPDATE MIDENO_BroadcastEvent set eventdate='" + SqlText(detail.BroadcastTime) + "', campaignCode='" + SqlText(detail.CampaginCode) + "',broadcastMsg='" + SqlText(detail.MessageContent) + "',"
                    + "orgfilename='" + SqlText(detail.OrgFileName) + "', broadcastType="+(detail.BroadcastMethod == "phone" ? "1" : "2")+", languageType="
                    + SqlNumber(detail.MessageLanguage) + ", msgType=" + SqlNumber(detail.MessageOption) + ",eventStatus=0,paramCount="+SqlNumber(detail.ParamCount)+" where eventid=" + SqlNumber(detail.EventID);

                DACmgt.ExecuteNonQuery(sqlStr, "mideno");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void broadcastNo_Insert(string eventid, string phoneNo)
        {
            try
            {
                // The db_encryptmsisdn setting is a SQL expression whose @phoneNo placeholder
                // becomes the quote-escaped number, so the column stores that expression's result,
                // not the raw text.
                string sqlStr = appReader.GetValue("dbKey", typeof(string)).ToString()
                    +" INSERT INTO MIDENO_BroadcastPhone(eventid,phoneNo) VALUES(" + SqlNumber(eventid) + "," + appReader.GetValue("db_encryptmsisdn", typeof(string)).ToString().Replace("@phoneNo", SqlText(phoneNo)) 
                    + ")";

                DACmgt.ExecuteNonQuery(sqlStr, "mideno");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void broadcastFile_Update(string eventid, string newFilename)
        {
            try
            {
                string sqlStr = "UPDATE MIDENO_BroadcastEvent SET filename='" + SqlText(newFilename) + "', filestatus=0 WHERE eventid=" + SqlNumber(eventid);
                DACmgt.ExecuteNonQuery(sqlStr, "mideno");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void broadcastEvent_Delete(string eventid)
        {
            try
            {
                // Soft delete: the row stays, status 2 is excluded by broadcastEvent_Select, and
                // phone rows are left for broadcastPhone_Delete.
                string sqlStr = "UPDATE MIDENO_BroadcastEvent SET eventStatus=2  WHERE eventid=" + SqlNumber(eventid);
                DACmgt.ExecuteNonQuery(sqlStr, "mideno");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void broadcastPhone_Delete(string eventid)
        {
            try
            {
                string sqlStr = "DELETE FROM MIDENO_BroadcastPhone   WHERE eventid=" + SqlNumber(eventid);
                DACmgt.ExecuteNonQuery(sqlStr, "mideno");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public DataTable broadcastDetail_Select(string eventid)
        {
            try
            {
                // Style 120 renders eventDate as yyyy-mm-dd hh:mi:ss; an unknown eventid gives an
                // empty table.
                string sqlStr = "SELECT convert(varchar, eventDate, 120) as eventDate, deptcode, campaigncode, broadcastmsg, broadcastType, languagetype, msgtype, filename FROM MIDENO_BroadcastEvent WHERE eventid=" + SqlNumber(eventid);
                DataTable dt = DACmgt.RetrieveDataRecords(sqlStr, "mideno");
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public string broadcastPhone_Select(string eventid)
        {
            try
            {
                string no = "";
                // @phoneNo in the decrypt template is replaced by the column name, so the
                // expression runs per row; eventid is compared as quoted text here, not through
                // SqlNumber.
                string sqlStr = appReader.GetValue("dbKey", typeof(string)).ToString()
                    +" SELECT "+appReader.GetValue("db_decryptmsisdn", typeof(string)).ToString().Replace("@phoneNo", "phoneNo")
                    + " FROM MIDENO_BroadcastPhone WHERE eventid='" + SqlText(eventid) + "'";

                DataTable dt = DACmgt.RetrieveDataRecords(sqlStr, "mideno"); 
                // Rows "A" and "B" give "A,B" after the last comma is trimmed; no rows give an
                // empty string.
                foreach (DataRow row in dt.Rows)
                {
                    no = no + row[0].ToString() + ",";
                }

                return no.TrimEnd(',');
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public bool boolTime_Select(string eventid)
        {
            try
            {
                bool chkboolean; 

                // DATEDIFF counts minute boundaries from now to eventdate, so 0 (false) comes only
                // when the event is more than 30 minutes ahead: 45 ahead gives false, 20 ahead or
                // any past time gives true, and a NULL eventdate falls to ELSE, also true.
                string sqlStr = "SELECT case when DATEDIFF(minute,GETDATE(),eventdate)>30 then 0 else 1 end FROM MIDENO_BroadcastEvent where  eventid=" + SqlNumber(eventid);

                DataTable dt = DACmgt.RetrieveDataRecords(sqlStr, "mideno");

                // With no matching event Rows[0] throws, and that exception reaches the caller.
                if (dt.Rows[0][0].ToString() == "0")
                {
                    chkboolean = false;
                }
                else
                {
                    chkboolean = true;
                }

                return chkboolean;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public DataTable broadcastEvent_Select(MIDENO_Broadcast detail)
        {
            try
            {
                // dateCreated runs from 00:00:00 on StartDate's day to 23:59:59 on EndDate's day,
                // and status 2 rows are always left out. fileStatus codes 0 to 3 become labels and
                // any other code shows as its number; eventStatus other than 0 or 1 comes back
                // NULL.
                string sqlStr = appReader.GetValue("dbKey", typeof(string)).ToString()
                    +" SELECT eventid as 'eventid' ,convert(varchar, dateCreated, 120) as 'uploadDate', deptCode as 'deptCode',orgFilename as 'filename', "
                    + "campaignCode as 'campaginCode', '' as 'phone', broadcastMsg as 'message', convert(varchar, eventdate, 120) as 'broadcastDate', "
                    + "adHocUserID as 'userID', totalNum as 'totalRecp', languageType as 'langType', "
                    + "CASE WHEN fileStatus=0 THEN 'Pending' WHEN fileStatus=1 THEN 'Completed' WHEN fileStatus=2 THEN 'Failed' WHEN fileStatus=3 THEN 'Validation Failed' ELSE cast(fileStatus as varchar(2)) END as 'fileStatus', "
                    + "CASE WHEN eventStatus=0 THEN 'Pending' WHEN eventStatus=1 THEN 'Completed' END as 'broadcastStatus' "
                    +"FROM MIDENO_BroadcastEvent WHERE dateCreated "
                    + "BETWEEN '" + detail.StartDate.ToString("yyyy-MM-dd") + " 00:00:00' AND '" + detail.EndDate.ToString("yyyy-MM-dd") + " 23:59:59'  AND eventStatus !=2 ";
                // "-1" for DepartmentCode or BroadcastStatus means no filter on that column.
                if (detail.DepartmentCode != "-1")
                {
                    sqlStr += " AND deptCode='" + SqlText(detail.DepartmentCode) + "' ";
                }

                if (detail.BroadcastStatus != "-1")
                {
                    sqlStr += " AND eventStatus=" + SqlNumber(detail.BroadcastStatus);
                }

                // "web" selects broadcastType 1 with an optional recipient filter; any other value
                // selects 2 with an optional filter on the original file name carried in
                // NewFileName.
                if (detail.BroadcastMethod == "web")
                {
                    sqlStr += " AND broadcastType=1 ";
                    if (detail.PhoneNoList != "")
                    {
                        // PhoneNoList is matched by equality against each row's decrypted number.
                        sqlStr += " AND eventid IN(select DISTINCT eventid FROM MIDENO_BroadcastPhone WHERE "
                                    + appReader.GetValue("db_decryptmsisdn", typeof(string)).ToString().Replace("@phoneNo", "phoneNo") + "='" + SqlText(detail.PhoneNoList) + "') ";
                    }
                }
                else
                {
                    sqlStr += " AND broadcastType=2 ";
                    if (detail.NewFileName != "")
                    {
                        sqlStr += " AND orgFilename='" + SqlText(detail.NewFileName) + "' ";
                    }
                }

                sqlStr += " ORDER BY dateCreated DESC";

                DataTable dt = DACmgt.RetrieveDataRecords(sqlStr, "mideno");
                return dt;

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// O'Neil becomes O''Neil so the value stays inside its quoted literal; null becomes an
        /// empty string.
        /// </summary>
        private static string SqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        private static string SqlNumber(object value)
        {
            // Parses with invariant culture and returns the decimal's own text: "12.50" stays
            // "12.50" and "1e3" becomes "1000". Null, empty or non-numeric input throws
            // FormatException, and values beyond decimal's range throw OverflowException.
            return decimal.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

    }
}
