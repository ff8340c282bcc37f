// Stand-in for the Tesseract binding's shared part: ITesseractApi and its enums. The Android stand-in's
// Tesseract.Droid.TesseractApi implements it with Debian's tesseract.
using System;
using System.Threading.Tasks;

namespace Tesseract
{
    /// <summary>Engine modes; the values are tesseract's --oem numbers.</summary>
    public enum OcrEngineMode
    {
        TesseractOnly = 0,
        CubeOnly = 1,
        TesseractCubeCombined = 2,
        Default = 3,
    }

    /// <summary>Page segmentation modes; the values are tesseract's --psm numbers.</summary>
    public enum PageSegmentationMode
    {
        OsdOnly = 0,
        AutoOsd = 1,
        AutoOnly = 2,
        Auto = 3,
        SingleColumn = 4,
        SingleBlockVertText = 5,
        SingleBlock = 6,
        SingleLine = 7,
        SingleWord = 8,
        CircleWord = 9,
        SingleChar = 10,
        SparseText = 11,
        SparseTextOsd = 12,
        RawLine = 13,
    }

    public interface ITesseractApi
    {
        /// <summary>True once Init found the language's model.</summary>
        bool Initialized { get; }

        /// <summary>What the last SetImage read.</summary>
        string Text { get; }

        Task<bool> Init(string language, OcrEngineMode? mode = null);

        /// <summary>Reads the text of an encoded image (JPEG, PNG...).</summary>
        Task<bool> SetImage(byte[] data);

        void SetWhitelist(string whitelist);

        void SetPageSegmentationMode(PageSegmentationMode mode);
    }
}
