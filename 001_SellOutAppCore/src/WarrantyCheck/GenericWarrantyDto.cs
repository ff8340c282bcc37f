using System.Collections.Generic;

namespace SellOutApp.Core.WarrantyCheck
{
    /// <summary>
    /// Answer of the warranty check (api/warrantyCheck/{brand}/{serial or card id}): the watch and
    /// the events of its warranty.
    /// </summary>
    public class GenericWarrantyDto
    {
        public GenericInfoDto GenericInfo { get; set; }

        public List<GenericEventDto> GenericEvents { get; set; }
    }
}
