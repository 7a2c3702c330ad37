/*
 * Session record whose start and end dates are kept as text, not DateTime.
 */
namespace Business.Entities
{
    public class MIDENO_AuditLog
    {
        public string SessionID { get; set; }
        public string UserID { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
    }
}
