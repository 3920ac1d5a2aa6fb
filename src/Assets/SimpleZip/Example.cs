/*
 * Compresses a sample string to Base64 through Zip, decompresses it back, and writes the original,
 * compressed and restored strings into a UI Text when the component starts.
 */
namespace Assets.SimpleZip
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class Example : MonoBehaviour
    {
        public Text Text;

        public void Start()
        {
            try
            {
                string plainText = "El perro de San Roque no tiene rabo porque Ramón Rodríguez se lo ha robado.";
                // Repeats the sentence five times so the input has repetition for the compressor
                // to shrink.
                plainText = plainText + plainText + plainText + plainText + plainText;
                string compressed = Zip.CompressToString(plainText);
                string decompressed = Zip.Decompress(compressed);
                this.Text.text = string.Format("Plain text: {0}\n\nCompressed: {1}\n\nDecompressed: {2}", plainText, compressed, decompressed);
            }
            catch(Exception e)
            {
                this.Text.text = e.ToString();
            }
        }
    }
}
