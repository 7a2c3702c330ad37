/*
 * Settable record of one received request's identifiers and message, all strings, KeyID included;
 * APIparam keeps KeyID as an int.
 */
namespace Business.Entities
{
    public class MIDENO_REQ
    {
        public string KeyID { get; set; }
        public string Msisdn { get; set; }
        public string TelcoID { get; set; }
        public string MoMsg { get; set; }
        public string MOID { get; set; }
        public string MTID { get; set; }
        public string ShortCode { get; set; }
        public string FSMOID { get; set; }
    }
}
