/*
 * Holds one entry of the private URL XML file, pairing a location type with a base URL that
 * GetServerUrl prefers over the built-in one. The parameterless constructor gives XmlSerializer an
 * Unknown entry with an empty Url to fill.
 */
namespace SoftwareUpdateUtility
{
    public class LocationUrl 
    {
        public LocationType Location { get; set; }
        public string Url { get; set; }

        public LocationUrl()
        {
            Location = LocationType.Unknown;
            Url = string.Empty;
        }

        public LocationUrl (LocationType location, string url)
        {
            Location = location;
            Url = url;
        }
    }
}
