/*
 * Encrypts and decrypts configuration strings symmetrically. A secret is hashed with MD5 into an
 * AES key, and text is encrypted with AES-CBC and PKCS7 padding into Base64, or decrypted back
 * from it. EncryptString and DecryptString are inverses when given the same secret.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace AlriRia {
    public static class CryptHelper {
        /// <summary>
        /// Returns the 32-character lowercase hex digest of the UTF-8 bytes; for example, bytes
        /// 0xAB 0x01 become "ab01" once the dashes are stripped from BitConverter's "AB-01".
        /// </summary>
        public static string Md5(string source) {
            using (var md5 = MD5.Create())
            using (var input = new MemoryStream(Encoding.UTF8.GetBytes(source))) {
                return BitConverter.ToString(md5.ComputeHash(input)).Replace("-", "").ToLower();
            }
        }

        /// <summary>
        /// key and iv are used as UTF-8 bytes, so key must be 16, 24 or 32 bytes and iv 16 bytes,
        /// or the assignment throws. A null or empty input comes back unchanged.
        /// </summary>
        public static string EncryptByAES(string input, string key, string iv) {
            if (string.IsNullOrEmpty(input)) return input;
            using (var aes = Aes.Create()) {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.FeedbackSize = 128;
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.IV = Encoding.UTF8.GetBytes(iv);
                var transform = aes.CreateEncryptor(aes.Key, aes.IV);
                using (var output = new MemoryStream()) {
                    // The writer and crypto stream must be disposed before ToArray, because
                    // disposing them flushes the final padded block into output.
                    using (var stream = new CryptoStream(output, transform, CryptoStreamMode.Write))
                    using (var writer = new StreamWriter(stream)) {
                        writer.Write(input);
                    }

                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        /// <summary>
        /// Reverses EncryptByAES. Malformed Base64 throws FormatException, and a wrong key usually
        /// fails at padding removal with a CryptographicException.
        /// </summary>
        public static string DecryptByAES(string input, string key, string iv) {
            if (string.IsNullOrEmpty(input)) return input;
            var source = Convert.FromBase64String(input);
            using (var aes = Aes.Create()) {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.FeedbackSize = 128;
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.IV = Encoding.UTF8.GetBytes(iv);
                var transform = aes.CreateDecryptor(aes.Key, aes.IV);
                using (var inputStream = new MemoryStream(source))
                using (var stream = new CryptoStream(inputStream, transform, CryptoStreamMode.Read))
                using (var reader = new StreamReader(stream)) {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// 加密字符串
        /// </summary>
        /// <param name="secret">关键字</param>
        /// <param name="source">明文字符串</param>
        /// <returns>加密后的字符串</returns>
        public static string EncryptString(string secret, string source) {
            // The 32-character hex digest becomes a 32-byte UTF-8 key, so AES runs with a 256-bit
            // key; the 16-character iv supplies the 16 bytes AES needs.
            var key = Md5(secret);
            var iv = "0000000000000000";
            return EncryptByAES(source, key, iv);
        }

        /// <summary>
        /// 解密字符串
        /// </summary>
        /// <param name="secret">关键字</param>
        /// <param name="source">密文字符串</param>
        /// <returns>解密后的字符串</returns>
        public static string DecryptString(string secret, string source) {
            // Uses the same key and iv derivation as EncryptString, which the two need in order to
            // round-trip.
            var key = Md5(secret);
            var iv = "0000000000000000";
            return DecryptByAES(source, key, iv);
        }
    }
}
