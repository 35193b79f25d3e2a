/*
 * A club location with its id, name, time zone text and map coordinates.
 */
namespace Lordalor.Domain.Locations
{
    public class Location
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string TimeZone { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
