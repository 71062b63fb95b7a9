namespace VRMeeting.Data
{
    /// <summary>Where the user is, as looked up by their address: country and city, once known.</summary>
    public class IPData
    {
        public bool IsInited { get; set; }

        public string CountryCode { get; set; }

        public string CityName { get; set; }
    }
}
