/*
 * Block-list entry: phone number, remark and user ID, all text.
 */
namespace Business.Entities
{
    public class MIDENO_BlockNo
    {
        public string PhoneNo { get; set; }
        public string Remark { get; set; }
        public string UserID { get; set; }
    }
}
