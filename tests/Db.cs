/*
 * Runs test SQL on the database configured as "mideno" and reads results back, and builds a
 * request context whose session holds the user values that mySession reads. LogIn replaces the
 * process-wide HttpContext.Current, and the assembly attribute makes the tests run one at a time.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Web;
using System.Web.SessionState;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MIDENO.Business.Data.Tests
{
    /// <summary>
    /// Runs the tests' own set-up and read-back SQL on the "mideno" database, and plays the web
    /// page that puts the logged-in user into the session.
    /// </summary>
    internal static class Db
    {
        public static void Run(string sql)
        {
            Database db = DatabaseFactory.CreateDatabase("mideno");
            using (DbCommand command = db.GetSqlStringCommand(sql))
            {
                db.ExecuteNonQuery(command);
            }
        }

        public static DataTable Query(string sql)
        {
            Database db = DatabaseFactory.CreateDatabase("mideno");
            using (DbCommand command = db.GetSqlStringCommand(sql))
            {
                // Only the first result set is returned; any later ones from the same batch are
                // dropped.
                return db.ExecuteDataSet(command).Tables[0];
            }
        }

        public static object Value(string sql)
        {
            DataTable table = Query(sql);
            // An empty result gives null, while a row whose first cell is SQL NULL gives
            // DBNull.Value.
            return table.Rows.Count == 0 ? null : table.Rows[0][0];
        }

        public static void LogIn(string groupId, string loginId, string page)
        {
            // Mono's System.Web reads the settings of a request through the application's paths.
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            HttpContext context = new HttpContext(new HttpRequest("", "http://localhost/" + page, ""), new HttpResponse(new StringWriter()));
            // The session is attached as writable and in-process, so the assignments below can
            // store values.
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("session-1", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            context.Session["GroupID"] = groupId;
            context.Session["LoginID"] = loginId;
            // Published last, so mySession.GroupID and mySession.LoginID find both values already
            // stored.
            HttpContext.Current = context;
        }
    }
}
