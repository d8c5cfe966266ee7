/*
 * Wraps a store point event in an XML document whose single element holds the event's POS XML,
 * encrypted with AES and Base64-encoded. Crypt builds the plain document through
 * EventConverter.ToPosXml and turns it into indented text with XmlToString. It then passes that
 * text and the caller's key to setCrypto, which derives a 128-bit key from the password, encrypts
 * the UTF-16 bytes in CBC mode and returns Base64. A null from ToPosXml or any exception along the
 * way makes Crypt return null.
 */
using System;
using System.Text;
using RetalixPlugin;
using System.Xml;
using System.IO;
using System.Security.Cryptography;
using System.Diagnostics;

namespace RetalixMSMQPlugin
{
    public static class CryptoXml
    {
        private const string TRANSACTION_BLOCK = "TransactionBlock";
        private const string CRYPT_TAG = "SpecialData";
        /// <summary>
        /// Key length in bytes, so the derived key is a 128-bit AES key.
        /// </summary>
        private const int DRAREREX_CRYPT_LENGTH = 16;
        /// <summary>
        /// Its 16 ASCII characters become the 16-byte IV, one AES block.
        /// </summary>
        private const string IV_BUFFER = "IV_PLACEHOLDER16";

        public static XmlDocument Crypt(this StorePoint_PositiveEvent storePointEvent, string key)
        {
            var xmlResource = EventConverter.ToPosXml(storePointEvent);
            if (xmlResource == null)
                return null;
            try
            {
                var doc = new XmlDocument();
                // Result shape: a TransactionBlock root with one SpecialData child holding the
                // Base64 ciphertext.
                XmlNode block = doc.AppendChild(doc.CreateElement(TRANSACTION_BLOCK));
                block.AppendChild(doc.CreateElement(CRYPT_TAG)).InnerText = setCrypto(key, xmlResource.XmlToString());
                return doc;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
            return null;
        }

        public static string XmlToString(this XmlDocument xml)
        {
            if (xml != null)
                using (StringWriter w = new StringWriter())
                {
                    // The inner writer is disposed before w.ToString(), so all buffered output has
                    // reached the StringWriter.
                    using (XmlTextWriter xmlWriter = new XmlTextWriter(w))
                    {
                        xmlWriter.Formatting = Formatting.Indented;
                        xml.Save(xmlWriter);
                    }
                    return w.ToString();
                }
            return string.Empty;
        }

        private static string setCrypto(string password, string what)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (AesManaged cryptoAlgorithm = new AesManaged())
                {
                    // Derivation from the password and a fixed salt is deterministic, so the same
                    // password always gives the same key.
                    PasswordDeriveBytes keys =
                        new PasswordDeriveBytes(password, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });

                    cryptoAlgorithm.Mode = CipherMode.CBC;

                    // GetBytes(16) takes the first 16 derived bytes as the key.
                    using (var encryptor = cryptoAlgorithm.CreateEncryptor(keys.GetBytes(DRAREREX_CRYPT_LENGTH),
                                                                           Encoding.ASCII.GetBytes(IV_BUFFER)))
                    {

                        using (CryptoStream csStream = new CryptoStream(stream, encryptor, CryptoStreamMode.Write))
                        {
                            // The plaintext is encrypted as UTF-16 bytes, so a receiver must
                            // decode with the same encoding after decrypting.
                            byte[] unicodeBytes = Encoding.Unicode.GetBytes(what);
                            csStream.Write(unicodeBytes, 0, unicodeBytes.Length);
                            // Pads and writes the last block into the stream before the ciphertext
                            // is read.
                            csStream.FlushFinalBlock();
                        }
                    }
                }
                // MemoryStream.ToArray still works after disposing the CryptoStream closed the
                // underlying stream.
                return Convert.ToBase64String(stream.ToArray());
            }
        }
    }
}
