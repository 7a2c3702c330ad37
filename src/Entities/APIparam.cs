/*
 * Plain settable carrier with no logic: MO fields (Msisdn, MOmsg, MOdate, Shortcode, MOID,
 * TelcoID, MOStatus, FSMOID) and MT fields (MTmsg, MTPrice, MTID, MTStatus, MTUser, MTPass), all
 * strings, plus an int KeyID.
 */
namespace Business.Entities
{
    public class APIparam
    {
        public string Msisdn { get; set; }
        public string MOmsg { get; set; }
        public string MOdate { get; set; }
        public string Shortcode { get; set; }
        public string MOID { get; set; }
        public string TelcoID { get; set; }
        public string MOStatus { get; set; }
        public string FSMOID { get; set; }
        public string MTmsg { get; set; }
        /// <summary>
        /// The price is text here, unlike the decimal Price of MIDENO_Keyword.
        /// </summary>
        public string MTPrice { get; set; }
        public string MTID { get; set; }
        public string MTStatus { get; set; }
        public string MTUser { get; set; }
        public string MTPass { get; set; }
        public int KeyID { get; set; }
    }
}
