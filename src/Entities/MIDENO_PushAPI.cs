/*
 * Settable request record for pushing one message: codes, number, text, options, credentials,
 * status and MTID, all strings with no checks.
 */
namespace Business.Entities
{
    public class MIDENO_PushAPI
    {
        public string DeptCode { get; set; }
        public string CampaignID { get; set; }
        public string Msisdn { get; set; }
        public string Keyword { get; set; }
        public string Text { get; set; }
        public string Priority { get; set; }
        public string Type { get; set; }
        public string UserID { get; set; }
        public string Password { get; set; }
        public string GroupID { get; set; }
        public string Status { get; set; }
        public string ShortCode { get; set; }
        public string MTID { get; set; }
    }
}
