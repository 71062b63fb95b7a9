namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>What an OMC call hands back once the admin console answered.</summary>
    public delegate void TalratixOmcCompletedCallback<T>(T response);

    /// <summary>What an OMC call hands back once it gave up: the console's (or the request's) error.</summary>
    public delegate void TalratixOmcFailedCallback(ErrorResponse errorResponse);

    /// <summary>The failure of a usage event, with the index of the request it was sent for.</summary>
    public delegate void TalratixOmcFailedWithRequestIndexCallback(ErrorResponse errorResponse, long requestIndex);
}
