/*
 * Warranty lookup result holding a numeric status, messages, the item, its pairing and the list of
 * tracking events.
 */
using System.Collections.Generic;

namespace SellOutApp.Core.Services.Konnector.DTO.Inextrack
{
    public class WarrantyInfo
    {
        public int Status { get; set; }
        public List<string> Messages { get; set; }
        public Item Item { get; set; }
        public Pairing Pairing { get; set; }
        public List<Event> Events { get; set; }
    }
}
