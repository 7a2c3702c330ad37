/*
 * Settable record of one user action: login, logout and action times as text, the session, module
 * and action name, the affected record's ID, and old and new values, both plain and mapped.
 */
namespace Business.Entities
{
    public class MIDENO_UserTrail
    {
        public string UserID { get; set; }
        public string LoginTime { get; set; }
        public string LogoutTime { get; set; }
        public string SessionID { get; set; }
        public string ActionDate { get; set; }
        public string Module { get; set; }
        public string ActionName { get; set; }
        public string RequiredID { get; set; }
        public string NewValue { get; set; }
        public string OldValue { get; set; }
        public string NewMappingValue { get; set; }
        public string OldMappingValue { get; set; }
    }
}
