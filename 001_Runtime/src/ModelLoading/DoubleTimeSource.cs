namespace ModelLoading
{
    /// <summary>Marks a source of times as double (its implementers name their own getter).</summary>
    interface DoubleTimeSource
    {
    }
}
