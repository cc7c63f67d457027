/*
 * Declares an async contract for reading text from an RGBA image region, a two-value text style,
 * and screenshot request limits.
 */
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace TalriTec.Api.Services.Vision
{
    public interface ITextRecognizer
    {
        Task<string> ReadAsync(Image<Rgba32> region, TextRequest request, CancellationToken token);
    }

    public enum TextStyle
    {
        DarkOnLight,
        Banner
    }

    public static class ScreenshotLimits
    {
        /// <summary>
        /// Equals 67,108,864 bytes; the long suffixes keep the multiplication in 64-bit arithmetic.
        /// </summary>
        public const long MaxRequestBytes = 64L * 1024L * 1024L;
        public const int MaxFiles = 12;
    }
}
