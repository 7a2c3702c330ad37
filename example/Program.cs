/*
 * Exercises the department and block-list data access from a console process, outside a web
 * server. It builds an HttpContext for a request to Department.aspx and attaches an in-process
 * session holding GroupID and LoginID "1". That context becomes HttpContext.Current before any DAC
 * is created. The DACs then run in a fixed order: a checked insert, a listing, two inserts and a
 * block-list lookup.
 */
using System;
using System.Data;
using System.IO;
using System.Web;
using System.Web.SessionState;
using Business.Entities;
using MIDENO.Business.Data;

namespace MIDENO.Example
{
    /// <summary>
    /// Plays the web page: a logged-in administrator adds a department, lists the departments,
    /// blocks two numbers and checks one of them.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            // The application's paths, through which Mono's System.Web reads the settings of a request.
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            HttpContext context = new HttpContext(new HttpRequest("", "http://localhost/Department.aspx", ""), new HttpResponse(new StringWriter()));
            // The session has ID "example", empty items, a 20-minute timeout, is new, uses
            // in-process mode and is not read-only, so the GroupID and LoginID writes below are
            // allowed.
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("example", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            context.Session["GroupID"] = "1";
            context.Session["LoginID"] = "1";
            // mySession, and anything else that reads HttpContext.Current.Session, sees these
            // values only after this assignment, so it has to come before the DACs are created and
            // called.
            HttpContext.Current = context;

            MIDENO_DepartmentDAC departments = new MIDENO_DepartmentDAC();
            MIDENO_Department finance = new MIDENO_Department { DepartCode = "FIN", DepartName = "Finance", DepartDescription = "Billing and payments" };
            if (departments.department_chkUnique(finance))
            {
                departments.department_Insert(finance);
            }
            Console.WriteLine("Departments:");
            foreach (DataRow row in departments.department_GetDeptCodeList().Rows)
            {
                // deptCode and deptName must match the returned table's column names; a missing
                // name makes the DataRow indexer throw ArgumentException.
                Console.WriteLine("  " + row["deptCode"] + " " + row["deptName"]);
            }

            MIDENO_BlockNoDAC blockList = new MIDENO_BlockNoDAC();
            blockList.blockNo_Insert(new MIDENO_BlockNo { PhoneNo = "60123456789", Remark = "Asked to stop", UserID = "1" });
            blockList.blockNo_Insert(new MIDENO_BlockNo { PhoneNo = "60198765432", Remark = "Spam reports", UserID = "1" });
            Console.WriteLine("60123456789 blocked: " + new MIDENO_PushAPIDAC().isBlockList("60123456789"));
        }
    }
}
