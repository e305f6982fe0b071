/*
 * Holds one row of the built-in location table: a location type, its base download URL and the
 * lowercase setting value that GetLocationType matches against. The parameterless constructor
 * yields Unknown with empty strings.
 */
namespace SoftwareUpdateUtility
{
    public class LocationConfig
    {
        public LocationType Location { get; set; }
        public string Url { get; set; }
        public string RegValue { get; set; }

        public LocationConfig()
        {
            Location = LocationType.Unknown;
            Url = string.Empty;
            RegValue = string.Empty;
        }

        public LocationConfig(LocationType location, string url, string reg)
        {
            Location = location;
            Url = url;
            RegValue = reg;
        }
    }
}
