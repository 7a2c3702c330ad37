/*
 * BroadcastEvent describes a broadcast source: its file name, its BroadCastType, byte-sized counts
 * and status, and a total.
 */
namespace Business.Entities
{
    /// <summary>
    /// How a broadcast's numbers are given.
    /// </summary>
    public enum BroadCastType : byte
    {
        /// <summary>
        /// BroadCastType is byte-backed with no 0 member, so an unset broadcastType holds 0, which
        /// is neither Phone nor File.
        /// </summary>
        Phone = 1,
        File = 2
    }

    public class BroadcastEvent
    {
        public string filename { get; set; }
        public BroadCastType broadcastType { get; set; }
        public byte paramCount { get; set; }
        public byte fileStatus { get; set; }
        public int totalNum { get; set; }
    }
}
