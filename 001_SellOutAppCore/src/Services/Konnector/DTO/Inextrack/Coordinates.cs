/*
 * Latitude and longitude of a Location, both kept as strings.
 */
namespace SellOutApp.Core.Services.Konnector.DTO.Inextrack
{
    public class Coordinates
    {
        public string Latitude { get; set; }
        public string Longitude { get; set; }
    }
}
