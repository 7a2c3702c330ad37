/*
 * Keyword record; KeyID is a string here, and Price is a decimal that is 0 until set.
 */
namespace Business.Entities
{
    public class MIDENO_Keyword
    {
        public string ShortCode { get; set; }
        public string Keyword { get; set; }
        public string DeptCode { get; set; }
        public string Description { get; set; }
        public string KeyID { get; set; }
        public string Country { get; set; }
        public decimal Price { get; set; }
    }
}
