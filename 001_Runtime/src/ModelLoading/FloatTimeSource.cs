namespace ModelLoading
{
    /// <summary>Marks a source of frame times as float (its implementers name their own getter).</summary>
    interface FloatTimeSource
    {
    }
}
