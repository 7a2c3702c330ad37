using System;
using System.Web;

namespace Common.Business.Components
{
    /// <summary>
    /// The logged-in user's values that the web pages keep in the session.
    /// </summary>
    public static class mySession
    {
        public static string GroupID
        {
            get { return Convert.ToString(HttpContext.Current.Session["GroupID"]); }
        }

        public static string LoginID
        {
            get { return Convert.ToString(HttpContext.Current.Session["LoginID"]); }
        }
    }
}
