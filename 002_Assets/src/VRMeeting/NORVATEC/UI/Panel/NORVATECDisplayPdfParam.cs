namespace VRMeeting.NORVATEC.UI.Panel
{
    /// <summary>Which page of a PDF a displayer shows, and its view (move and scale).</summary>
    public class NORVATECDisplayPdfParam
    {
        public int pageIndex;
        public float moveX;
        public float moveY;
        public float scaleX;
        public float scaleY;

        public NORVATECDisplayPdfParam(int inPageIndex, float inMoveX, float inMoveY, float inScaleX, float inScaleY)
        {
            pageIndex = inPageIndex;
            moveX = inMoveX;
            moveY = inMoveY;
            scaleX = inScaleX;
            scaleY = inScaleY;
        }
    }
}
