/*
 * Read-only group pair: the only constructor takes both values, and the private setters keep them
 * fixed from outside.
 */
namespace Business.Entities
{
    public class MIDENO_Group
    {
        public MIDENO_Group(int groupid, string groupname)
        {
            GroupID = groupid;
            GroupName = groupname;
        }

        public int GroupID { get; private set; }
        public string GroupName { get; private set; }
    }
}
