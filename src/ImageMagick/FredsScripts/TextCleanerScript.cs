/*
 * Cleans a scanned text page: a grayscale copy, optionally normalized or contrast-stretched, keeps
 * only what a local adaptive threshold of its negative marks as text, on the background colour,
 * then is optionally smoothed and sharpened. The input image is left unchanged.
 */
using System;
using ImageMagick.Factories;

namespace ImageMagick.FredsScripts
{
    public sealed class TextCleanerScript<TQuantumType>
        where TQuantumType : struct, IConvertible
    {
        private readonly IMagickFactory<TQuantumType> factory;

        public TextCleanerScript(IMagickFactory<TQuantumType> factory)
        {
            this.factory = factory;
        }

        public IMagickColor<TQuantumType> BackgroundColor { get; set; }

        public TextCleanerEnhance Enhance { get; set; } = TextCleanerEnhance.Stretch;

        public Percentage FilterOffset { get; set; } = new Percentage(5);

        public int FilterSize { get; set; } = 15;

        public Percentage SmoothingThreshold { get; set; } = new Percentage(0);

        public double Sharpen { get; set; } = 0;

        public IMagickImage<TQuantumType> Execute(IMagickImage<TQuantumType> input)
        {
            using (var gray = input.Clone())
            {
                gray.Grayscale();
                if (Enhance == TextCleanerEnhance.Normalize)
                    gray.Normalize();
                else if (Enhance == TextCleanerEnhance.Stretch)
                    gray.ContrastStretch(new Percentage(0));

                // Text is white in the mask and the background black, so it becomes the alpha.
                using (var textMask = gray.Clone())
                {
                    textMask.Negate();
                    textMask.AdaptiveThreshold((uint)FilterSize, (uint)FilterSize, FilterOffset);
                    gray.Composite(textMask, CompositeOperator.CopyAlpha);
                }

                var output = factory.Image.Create(BackgroundColor, gray.Width, gray.Height);
                output.Composite(gray, CompositeOperator.Over);
                output.Alpha(AlphaOption.Off);

                if (SmoothingThreshold.ToDouble() > 0)
                {
                    output.Blur(1, 65000);
                    output.Level(SmoothingThreshold, new Percentage(100));
                }

                if (Sharpen > 0)
                    output.Sharpen(0, Sharpen);

                return output;
            }
        }
    }
}
