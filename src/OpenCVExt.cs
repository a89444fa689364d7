/*
 * Makes a black-and-white, sharpened copy of a page's cleaned image with OpenCV: it reads the
 * image as grayscale, thresholds it locally, sharpens it in place, then saves it to the given
 * path.
 */
using DalreFen.Core.Items;
using OpenCvSharp;
using System;
using System.Collections.Generic;

namespace DalreFen.Core
{
    public static class OpenCVExt
    {
        /// <summary>
        /// EmguCV	
        /// <see cref="https://www.quora.com/What-are-the-image-processing-techniques-used-to-extract-the-handwriting-from-the-scanned-images"/>
        /// </summary>
        public static void EnhanceImageQualityEmguCV(this InvoiceItem item, string destFile)
        {
            using var image_gray = new Mat(item.ClearImagePath, ImreadModes.Grayscale);
            using var bwImg = new Mat();
            // A pixel becomes 255 when it is brighter than the Gaussian-weighted mean of its 45x45
            // neighbourhood minus 9, otherwise 0; the block size must be odd.
            Cv2.AdaptiveThreshold(
              image_gray,
              bwImg,
              255,
              AdaptiveThresholdTypes.GaussianC, //pod kątem akcentów polskich
              ThresholdTypes.Binary,
              45,
              9
              );
            ToSharpen(bwImg);

            bwImg.SaveImage(destFile);

        }

        /// <summary>
        /// sharpenning image
        /// https://www.codeproject.com/Articles/5254603/AI-Based-Tesseract-OCR-for-Dealing-with-Toughest-A
        /// </summary>
        private static void ToSharpen(Mat mat)
        {
            Mat blurimage = new Mat();
            Cv2.GaussianBlur(mat, blurimage, default, 4, 0, BorderTypes.Reflect101);
            float sharpenFilterFactor = 3f;
            // Unsharp mask: the result is 4 times the image minus 3 times its blur, so edges gain
            // contrast and 8-bit values clip to 0 or 255.
            using var scaledImage = (1f + sharpenFilterFactor) * mat;
            using var scaledBlur = sharpenFilterFactor * blurimage;
            using var sharpenimage = scaledImage - scaledBlur;
            using (var sharpenMat = sharpenimage.ToMat())
                sharpenMat.CopyTo(mat);
            blurimage.Release();
        }
    }

}
