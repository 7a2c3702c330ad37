/*
 * Reads user groups from mideno_group into DataSets, or one group into a MIDENO_Group. Failures
 * are logged to "User.txt" and come back as null instead of an exception, so callers must test for
 * null.
 */
using System;
using System.Data;
using System.Web;
using Common.Business.Data;
using Common.Business.Components;
using Business.Entities;
namespace MIDENO.Business.Data
{
    public class MIDENO_GroupDAC
    {
        private DACManager DACmgt = new DACManager();

        public DataSet GetAll()
        {
            try
            {
                string query = " select *  from mideno_group ";
                return DACmgt.RetrieveDataSet(query, "mideno");
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("User.txt", ex);
                return null;
            }
        }

        public DataSet GetAllByAccess()
        {
            try
            {
                // The session group's groupcontrol value is split on commas by dbo.Split, and only
                // the listed groups are returned: groupcontrol "2,5" gives groups 2 and 5.
                string query = " select *  from mideno_group where groupid in (select * from dbo.Split((select groupcontrol from mideno_group where groupid =  '" + SqlText(mySession.GroupID) + "'),',')) ";
                return DACmgt.RetrieveDataSet(query, "mideno");
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("User.txt", ex);
                return null;
            }
        }

        public DataSet GetAll(string groupid)
        {
            try
            {
                // modulename is built per group by dbo.CombineModule; an empty groupid lists every
                // group.
                string query = " select groupid, groupname, dbo.CombineModule(groupid) as modulename  from mideno_group ";

                if (groupid != "")
                {
                    query = query + " where groupid = '" + SqlText(groupid) + "'";
                }

                return DACmgt.RetrieveDataSet(query, "mideno");
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("User.txt", ex);
                return null;
            }
        }

        /// <summary>
        /// Null comes back both when no group matches and on error.
        /// </summary>
        public MIDENO_Group Find(string groupid)
        {
            try
            {
                string query = "  select * from mideno_group where groupid = '" + SqlText(groupid) + "'";
                
                DataSet ds = DACmgt.RetrieveDataSet(query, "mideno");

                // Only the first matching row is used; a groupid that cannot convert to Int32
                // takes the error path and returns null.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataRow dr = ds.Tables[0].Rows[0];
                    return new MIDENO_Group(Convert.ToInt32(dr["groupid"]), Convert.ToString(dr["groupname"])); 
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("User.txt", ex);
                return null;
            }
        }

        private static string SqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }
       
    }
}
