/*
 * Table sizes, from Small to Large, as a table's data stores them.
 */
namespace VRMeeting.Table
{
    public enum TableSize
    {
        Small,
        Medium,
        Large
    }
}
