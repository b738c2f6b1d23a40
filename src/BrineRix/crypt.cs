/*
 * Wraps Rijndael with a 256-bit key and a 256-bit block, in CBC mode with zero padding, to turn
 * ASCII text into Base64 ciphertext and back. It also offers plain UTF-8 Base64 helpers. The
 * one-argument overloads pass the constants sKey and sIV to the three-argument ones, so both
 * directions must use the same key and IV pair.
 */
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace BrineRix
{
    internal class crypt
    {
        private const string sKey = "KEY_PLACEHOLDER_0123456789ABCDEF"; //---> SALT KEY
        private const string sIV = "IV_PLACEHOLDER_0123456789ABCDEFG"; //---> IV KEY


        public crypt()
        {
        }


        public static string DecryptRJ256(string prm_text_to_decrypt)
        {
            return DecryptRJ256(sKey, sIV, prm_text_to_decrypt);
        }
	
        public static string EncryptRJ256(string prm_text_to_encrypt)
        {
            return EncryptRJ256(sKey, sIV, prm_text_to_encrypt);
        }
	
        /// <summary>
        /// Key and IV are taken as ASCII bytes, so each string must yield exactly 32 bytes to match
        /// a KeySize and BlockSize of 256.
        /// </summary>
        public static string DecryptRJ256(string prm_key, string prm_iv, string prm_text_to_decrypt)
        {
            RijndaelManaged RijndaelCipher = new RijndaelManaged()
            {
                Padding = PaddingMode.Zeros,
                Mode = CipherMode.CBC,
                KeySize = 256,
                BlockSize = 256
            };
	
            var key = Encoding.ASCII.GetBytes(prm_key);
            var IV = Encoding.ASCII.GetBytes(prm_iv);
	
            var decryptor = RijndaelCipher.CreateDecryptor(key, IV);
	
            var encryptedSource = System.Convert.FromBase64String(prm_text_to_decrypt);
	
            // The buffer is sized to the whole ciphertext, and zero padding is left in place on
            // decryption, so the returned string carries trailing '\0' characters up to the
            // 32-byte block boundary.
            var plainText = new byte[encryptedSource.Length];
	
            var msDecrypt = new MemoryStream(encryptedSource);
	
            var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read);
	
            csDecrypt.Read(plainText, 0, plainText.Length);
	
            return Encoding.ASCII.GetString(plainText);
        }
	
        /// <summary>
        /// Example: "abc" is 3 ASCII bytes, zero-padded to one 32-byte block, which gives 32 cipher
        /// bytes and a 44-character Base64 string.
        /// </summary>
        public static string EncryptRJ256(string prm_key, string prm_iv, string prm_text_to_encrypt)
        {
            RijndaelManaged RijndaelCipher = new RijndaelManaged()
            {
                Padding = PaddingMode.Zeros,
                Mode = CipherMode.CBC,
                KeySize = 256,
                BlockSize = 256
            };
	
            var key = Encoding.ASCII.GetBytes(prm_key);
            var IV = Encoding.ASCII.GetBytes(prm_iv);
	
            var encryptor = RijndaelCipher.CreateEncryptor(key, IV);
	
            var msEncrypt = new MemoryStream();
            var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);
	
            var toEncrypt = Encoding.ASCII.GetBytes(prm_text_to_encrypt);
	
            csEncrypt.Write(toEncrypt, 0, toEncrypt.Length);
            // FlushFinalBlock pads and writes the last partial block; without it, ToArray would
            // miss those bytes.
            csEncrypt.FlushFinalBlock();
	
            var encrypted = msEncrypt.ToArray();
	
            return System.Convert.ToBase64String(encrypted);
        }
	
        /// <summary>
        /// These helpers use UTF-8, unlike the cipher methods, so non-ASCII text round-trips here
        /// but not through EncryptRJ256.
        /// </summary>
        public static string Base64Encode(string plainText) 
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }
	
        public static string Base64Decode(string base64EncodedData) 
        {
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }
    }
}
