/*
 * Stores and reads which modules each group may read or write. CreateNew writes rows from a
 * DataSet in one batch; the two read methods load module rows from stored procedures and link each
 * to its parent through a nested relation, and GetAccess gives the flags for the page of the
 * current web request. Errors are logged and become false, null, or both flags false.
 */
using System;
using System.Data;
using System.Web;
using Business.Entities;
using Common.Business.Data;
using Common.Business.Components;
namespace MIDENO.Business.Data
{
    public class MIDENO_GroupModuleMatrixDAC
    {
        private DACManager DACmgt = new DACManager();
        public bool CreateNew(DataSet modulelist)
        {
            string delete = "";
            string insert = "";

            try
            {
                // Inserts from all rows build up in one string and run in one batch after the
                // delete; each row needs GroupID, ModID, ReadFlag and WriteFlag columns or the
                // indexer throws and false is returned.
                foreach (DataRow dr in modulelist.Tables[0].Rows)
                {                    
                    delete = " delete from MIDENO_GroupModuleMatrix where groupid = '" + SqlText(dr["GroupID"]) + "' ";
                    insert = insert + " insert into MIDENO_GroupModuleMatrix (groupid, modid, readflag, writeflag) values ('" + SqlText(dr["GroupID"]) + "','" + SqlText(dr["ModID"]) + "','" + SqlText(dr["ReadFlag"]) + "','" + SqlText(dr["WriteFlag"]) + "') "; 
                }

                return DACmgt.ExecuteNonQuery(delete + insert, "mideno");
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("GeneralModule.txt", ex);
                return false;
            }
        }

        public DataSet GetAllWithRelation() 
        {
            try
            {
                string query = " exec [dbo].[GetModules] '" + SqlText(mySession.GroupID)+"' ";
                DataSet ds = DACmgt.RetrieveDataSet(query, "mideno");
                // These names become element names when the set is written as XML, where Nested
                // places each child module inside its parent.
                ds.DataSetName = "generalmodules";
                ds.Tables[0].TableName = "generalmodule";

                // With constraints on, modid values must be unique and every non-null
                // parentmodulecode must match some modid, or Add throws and null is returned.
                DataRelation relation = new DataRelation("ParentChild", ds.Tables["generalmodule"].Columns["modid"], ds.Tables["generalmodule"].Columns["parentmodulecode"], true); 
                relation.Nested = true;
                ds.Relations.Add(relation);
                return ds;
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("GeneralModule.txt", ex);
                return null;
            }

        }

        public DataSet GetAll(string uid)
        {
            try
            {
                string query = " exec dbo.GetUserGroupModule '" + SqlText(uid) + "' ";
                DataSet ds = DACmgt.RetrieveDataSet(query, "mideno");
                ds.DataSetName = "generalmodules";
                ds.Tables[0].TableName = "generalmodule";

                // Same shape as GetAllWithRelation, but rows come from GetUserGroupModule for the
                // given uid.
                DataRelation relation = new DataRelation("ParentChild", ds.Tables["generalmodule"].Columns["modid"], ds.Tables["generalmodule"].Columns["parentmodulecode"], true);
                relation.Nested = true;
                ds.Relations.Add(relation);
                return ds;
            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("MIDENO_GroupModuleMatrix.txt", ex);
                return null;
            }
        }

        public void GetAccess(out bool Read, out bool Write)
        {
            Read = false;
            Write = false;

            try
            {
                // The request path /admin/Send.aspx yields Send.aspx; the flags belong to the
                // parent module of the mideno_module row with that navigateurl, for the session's
                // group.
                string query = " select readflag,writeflag from MIDENO_GroupModuleMatrix " + 
                                " where modid in (select parentmodulecode from mideno_module where navigateurl = '" + SqlText(System.IO.Path.GetFileName(HttpContext.Current.Request.Url.AbsolutePath)) + "') " +
                                " and groupid = '" + SqlText(mySession.GroupID) + "' ";

                DataSet ds = DACmgt.RetrieveDataSet(query, "mideno");
                // Only the first row counts; no row, no current HttpContext, or any error leaves
                // both flags false.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    Read = Convert.ToBoolean(ds.Tables[0].Rows[0]["readflag"]);
                    Write = Convert.ToBoolean(ds.Tables[0].Rows[0]["writeflag"]);
                }

            }
            catch (Exception ex)
            {
                CommonLogger.LogToFile("MIDENO_GroupModuleMatrix.txt", ex);

            }

           
        }

        private static string SqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }
       
    }
}
