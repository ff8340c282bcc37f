/*
 * Plain holder of five strings, Value, Domain, Route, P and Code, with no behaviour.
 */
namespace SellOutApp.Core.Model
{
    public class QRCode
    {
        public string Value { get; set; }

        public string Domain { get; set; }

        public string Route { get; set; }

        public string P { get; set; }

        public string Code { get; set; }
    }
}
