/*
 * Department record of text fields; DeptID stays 0 until set, as Program leaves it.
 */
namespace Business.Entities
{
    public class MIDENO_Department
    {
        public string DepartCode { get; set; }
        public string DepartName { get; set; }
        public string DepartDescription { get; set; }
        public int DeptID { get; set; }
    }
}
