/*
 * Describes a rectangular crop region by width, height, offsets and kind, with no checks applied
 * here.
 */
namespace SellOutApp.Core.Services.Camera.Data
{
    public class CropArea
    {
        public double  Width { get; set; }
        public double  Height { get; set; }
        public double xOffset { get; set; }
        public double yOffset { get; set; }
        public CropAreaType CropAreaType { get; set; }
    }
}
