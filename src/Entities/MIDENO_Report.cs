/*
 * Report filter values as text; IsArchive is a string, not a bool.
 */
namespace Business.Entities
{
    public class MIDENO_Report
    {
        public string Shortcode { get; set; }
        public string DeptCode { get; set; }
        public string Country { get; set; }
        public string IsArchive { get; set; }
    }
}
