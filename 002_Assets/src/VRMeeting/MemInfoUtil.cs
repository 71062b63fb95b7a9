namespace VRMeeting
{
    /// <summary>
    /// The device's memory as the memory report carries it.
    /// </summary>
    public static class MemInfoUtil
    {
        public class MemoryInfoReport
        {
            public readonly long availMem;
            public readonly long totalMem;
            public readonly long threshold;

            public MemoryInfoReport(long availMem, long totalMem, long threshold)
            {
                this.availMem = availMem;
                this.totalMem = totalMem;
                this.threshold = threshold;
            }
        }
    }
}
