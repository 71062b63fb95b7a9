/*
 * Wraps one MemInfoUtil memory report, stored as passed to the constructor.
 */
namespace VRMeeting.Events.Memory
{
    public class MemoryReportEvent
    {
        public readonly MemInfoUtil.MemoryInfoReport theReport = new MemInfoUtil.MemoryInfoReport(0, 0, 0);

        public MemoryReportEvent(MemInfoUtil.MemoryInfoReport theReport) {
            this.theReport = theReport;
        }
    }
}
