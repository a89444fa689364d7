/*
 * Copies a sequence into a set, shrinks an ImageMagick image only when a side exceeds a limit, and
 * rewrites an image file as TIFF beside it, unless it is one already.
 */
using ImageMagick;
using System;
using System.Collections.Generic;
using System.IO;

namespace DalreFen.Core
{
    public static class Extensions
    {
        public static HashSet<T> ToHashSet<T>(this IEnumerable<T> list)
        {
            var h = new HashSet<T>();
            foreach (var item in list)
            {
                h.Add(item);
            }
            return h;
        }

        public static void ScaleImage(this IMagickImage image, int maxWH)
        {
            // A single-size geometry keeps the aspect ratio, so 7000x5000 with a limit of 3500
            // becomes 3500x2500.
            if (image.Height > maxWH || image.Width > maxWH)
                image.Scale(new MagickGeometry((uint)maxWH));
        }

        public static string JpgToTiff(string file)
        {
            string res_file = Path.ChangeExtension(file, "tif");
            // A file that is already a TIFF is handed back as it is, not written over.
            if (string.Equals(res_file, file, StringComparison.OrdinalIgnoreCase))
                return file;
            using (var image = new MagickImage(file))
                image.Write(res_file, MagickFormat.Tif);
            return res_file;
        }
    }
}
