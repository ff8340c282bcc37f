/*
 * Address and coordinates of a tracking location. Each address part is stored twice, as given and
 * in a Romanized form, while ISOCountryCode and Coordinates appear once. All parts are strings,
 * ZIP included.
 */
namespace SellOutApp.Core.Services.Konnector.DTO.Inextrack
{
    public class Location
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string ZIP { get; set; }
        public string City { get; set; }
        public string ISOCountryCode { get; set; }
        public Coordinates Coordinates { get; set; }
        public string RomanizedName { get; set; }
        public string RomanizedAddress1 { get; set; }
        public string RomanizedAddress2 { get; set; }
        public string RomanizedZIP { get; set; }
        public string RomanizedCity { get; set; }
    }
}
