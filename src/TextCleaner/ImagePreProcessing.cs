/*
 * Cleans a page's grayscale image for OCR with the text-cleaner script: white background, no
 * enhancement, a 15-pixel filter with a 5 percent offset, 50 percent smoothing and light
 * sharpening.
 */
using ImageMagick;
using ImageMagick.Factories;
using ImageMagick.FredsScripts;
using DalreFen.Core.Items;

namespace DalreFen.Core.TextCleaner
{
    public static  class ImagePreProcessing
    {
        public static IMagickImage EnhanceImageQuality(this InvoiceItem item)
        {
            using (MagickImage img = new MagickImage(item.ClearImagePath))
            {
                MagickFactory f = new MagickFactory();
                var script = new TextCleanerScript<byte>(f)
                {
                    BackgroundColor = MagickColor.FromRgb(255, 255, 255),
                    SmoothingThreshold = new Percentage(50),
                    Enhance = TextCleanerEnhance.None,
                    FilterOffset = new Percentage(5),
                    FilterSize = 15,
                    Sharpen = 1,
                };
                // The result goes back to the caller, which in DoConvert writes it as JPEG and
                // disposes it; the using block disposes the source.
                IMagickImage<byte> result = script.Execute(img);
                return result;
            }
        }
    }
}
