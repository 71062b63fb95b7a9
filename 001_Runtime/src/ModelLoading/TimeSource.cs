using System;

namespace ModelLoading
{
    /// <summary>The wall clock the download cache times its metadata writes with.</summary>
    interface TimeSource
    {
        DateTime Now();
    }
}
