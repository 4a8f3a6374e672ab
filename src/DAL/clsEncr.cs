using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace LMSBankApi.DAL
{
    /// <summary>
    /// Encryption of stored values (Encrypt / Decrypt) and of the request and response fields
    /// exchanged with the browser (EncryptStringAES / DecryptStringAES).
    /// </summary>
    public class clsEncr
    {
        // Stored values: AES under a key and IV derived from a passphrase and salt, Unicode text, Base64.
        public string Encrypt(string clearText)
        {
            if (string.IsNullOrEmpty(clearText)) return clearText;
            byte[] clearBytes = Encoding.Unicode.GetBytes(clearText);
            using (Aes encryptor = StoredValueAes())
                return Convert.ToBase64String(Transform(encryptor.CreateEncryptor(), clearBytes));
        }

        public string Decrypt(string cipherText)
        {
            if (string.IsNullOrEmpty(cipherText)) return cipherText;
            byte[] cipherBytes = Convert.FromBase64String(cipherText.Replace(" ", "+"));
            using (Aes encryptor = StoredValueAes())
                return Encoding.Unicode.GetString(Transform(encryptor.CreateDecryptor(), cipherBytes));
        }

        public static string DecryptString(string cipherText)
        {
            return new clsEncr().Decrypt(cipherText);
        }

        // A value that does not decrypt is taken as plain text and returned as it is.
        public string DecryptCheck(string cipherText)
        {
            try
            {
                return Decrypt(cipherText);
            }
            catch (Exception)
            {
                return cipherText;
            }
        }

        public string CheckDecrypt(string cipherText)
        {
            return DecryptCheck(cipherText);
        }

        // Browser fields: AES-CBC, PKCS7, with the key and IV of Web.config (UTF-8 text), Base64.
        public string EncryptStringAES(string plainText)
        {
            if (string.IsNullOrEmpty(plainText)) return plainText;
            using (Aes aes = FieldAes())
                return Convert.ToBase64String(Transform(aes.CreateEncryptor(), Encoding.UTF8.GetBytes(plainText)));
        }

        // A field that does not decrypt under the key gives "keyError".
        public string DecryptStringAES(string cipherText)
        {
            if (string.IsNullOrEmpty(cipherText)) return cipherText;
            try
            {
                byte[] cipherBytes = Convert.FromBase64String(cipherText.Replace(" ", "+"));
                using (Aes aes = FieldAes())
                    return Encoding.UTF8.GetString(Transform(aes.CreateDecryptor(), cipherBytes));
            }
            catch (Exception ex) when (ex is FormatException || ex is CryptographicException)
            {
                return "keyError";
            }
        }

        // Reads the database credentials that ClsOracleDataBase keeps in its own files; the
        // connection to the database no longer comes from them, so nothing is decoded here.
        public string DecryptStringAES(string cipherText, string key)
        {
            return "";
        }

        private static Aes StoredValueAes()
        {
            Aes encryptor = Aes.Create();
            Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(ConfigurationManager.AppSettings["EncryptionKey"], Encoding.ASCII.GetBytes(ConfigurationManager.AppSettings["EncryptionSalt"]));
            encryptor.Key = pdb.GetBytes(32);
            encryptor.IV = pdb.GetBytes(16);
            return encryptor;
        }

        private static Aes FieldAes()
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = Encoding.UTF8.GetBytes(ConfigurationManager.AppSettings["AesKey"]);
            aes.IV = Encoding.UTF8.GetBytes(ConfigurationManager.AppSettings["AesIV"]);
            return aes;
        }

        private static byte[] Transform(ICryptoTransform transform, byte[] input)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, transform, CryptoStreamMode.Write))
                {
                    cs.Write(input, 0, input.Length);
                }
                return ms.ToArray();
            }
        }
    }
}
