/*
 * One tracking event in a warranty lookup, with its date kept as a string and two Location values.
 */
using System;

namespace SellOutApp.Core.Services.Konnector.DTO.Inextrack
{
    public class Event
    {
        public string SystemCode { get; set; }
        public string Type { get; set; }
        public string Date { get; set; }
        public Location TrackingLocation { get; set; }
        public Location Destination { get; set; }
    }
}
