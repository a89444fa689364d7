using System.ComponentModel;
using System.ComponentModel.Design;

namespace DalreFen.Core
{
    public enum TypStrony
    {
        SKANSTART,
        SKANSTOP,
        SKANSTART_2,
        NULL
    }
    public enum RodzajFiltrowaniaImg
    {
        MagickNET = 0,
        OpenCV = 10
    }

    /// <summary>
    /// Dostępne Języki
    /// </summary>
    public enum Languages
    {
        [Description("pol")]
        POLSKI = 0,
        [Description("pol2")]
        POLSKI_2 = 1,
        [Description("pol3")]
        POLSKI_3 = 2,
        [Description("pol4")]
        POLSKI_4 = 3,
        [Description("deu")]
        NIEMIECKI = 4,
        [Description("eng")]
        ANGIELSKI = 5,
        [Description("ces")]
        CZESKI = 6
    }

    /// <summary>
    /// Zastosowane opcje OCR
    /// </summary>
    public enum OcrParamFlag
    {
        Null = 0,
        Blok = 1,
        CalyTekst = 2
    }

    /// <summary>
    /// Silnik kórym wykonany odczyt OCR 
    /// </summary>
    public enum OcrEngine
    {
        /// <summary>
        /// Wykorzystuje Tesseract
        /// </summary>
        Tesseract = 0,

        /// <summary>
        /// przekopiowanie tekstu ze strony Pdf
        /// </summary>
        PdfLayerText = 1
    }
}
