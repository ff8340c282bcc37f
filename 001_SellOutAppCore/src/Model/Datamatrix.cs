/*
 * Plain holder of Reference, EAN, UPC and SerialNumber strings, with no logic.
 */
namespace SellOutApp.Core.Model
{
    public class Datamatrix
    {
        public string Reference { get; set; }

        public string EAN { get; set; }

        public string UPC { get; set; }

        public string SerialNumber { get; set; }
    }
}
