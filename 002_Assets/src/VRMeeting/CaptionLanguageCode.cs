namespace VRMeeting
{
    /// <summary>The languages captions are shown in (CaptionUtils maps each to the caption hub's locale).</summary>
    public enum CaptionLanguageCode
    {
        ZH_HANT,
        ZH_HANS,
        EN,
        AR,
        DE,
        ES,
        FR,
        JA,
        KO
    }
}
