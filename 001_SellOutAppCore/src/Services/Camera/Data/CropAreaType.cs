namespace SellOutApp.Core.Services.Camera.Data
{
    /// <summary>
    /// What a crop area holds; the OCR crop takes both lines (reference and serial) at once.
    /// </summary>
    public enum CropAreaType
    {
        Both
    }
}
