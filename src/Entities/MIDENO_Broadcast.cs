/*
 * Settable broadcast record. Times and codes are kept as strings, ParamCount is an int, and
 * StartDate and EndDate are real DateTime values. Nothing is validated or linked between fields.
 */
using System;

namespace Business.Entities
{
    public class MIDENO_Broadcast
    {
        public string BroadcastTime { get; set; }
        public string DepartmentCode { get; set; }
        public string CampaginCode { get; set; }
        public string MessageContent { get; set; }
        public string OrgFileName { get; set; }
        public string BroadcastMethod { get; set; }
        public string MessageLanguage { get; set; }
        public string MessageOption { get; set; }
        public string UserID { get; set; }
        public string Group { get; set; }
        public string EventID { get; set; }
        public string NewFileName { get; set; }
        public string BroadcastStatus { get; set; }
        public string PhoneNoList { get; set; }
        public int ParamCount { get; set; }
        /// <summary>
        /// An unset StartDate or EndDate holds DateTime.MinValue, not null, because DateTime is a
        /// value type.
        /// </summary>
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
