/*
 * Whitelist entry; ModifiedBY and ID are ints, so both are 0 until set.
 */
namespace Business.Entities
{
    public class MIDENO_Whitelist
    {
        public string PhoneNo { get; set; }
        public string Telco { get; set; }
        public string Remark { get; set; }
        public int ModifiedBY { get; set; }
        public int ID { get; set; }
    }
}
