/*
 * Wraps the Ionic.Zlib zlib stream helpers: text is compressed to bytes and optionally carried as
 * Base64, and Decompress reverses either form, reading the inflated bytes as UTF-8.
 */
namespace Assets.SimpleZip
{
    using System.IO.Compression;
    using System;
    using System.Text;
    using Ionic.Zlib;

    public static class Zip
    {
        public static byte[] Compress(string text)
        {
            return ZlibStream.CompressString(text);
        }

        public static string CompressToString(string text)
        {
            byte[] compressedBytes = Compress(text);
            return Convert.ToBase64String(compressedBytes);
        }

        public static string Decompress(byte[] bytes)
        {
            byte[] decompress = ZlibStream.UncompressBuffer(bytes);
            return Encoding.UTF8.GetString(decompress);
        }

        public static string Decompress(string data)
        {
            // Input must be Base64 as produced by CompressToString; other text makes
            // FromBase64String throw a FormatException.
            byte[] decodedBytes = Convert.FromBase64String(data);
            return Decompress(decodedBytes);
        }
    }
}
