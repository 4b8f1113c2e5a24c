using System.Text;
using System.Security.Cryptography;

namespace DorvaLix.Core
{
    /// <summary>
    /// Hashing is one-way with the salt stored inside the result. Encryption is reversible with a
    /// key derived from Passphrase.
    /// </summary>
    public static class Encrypt
    {
        #region Private Constants

        /// <summary>
        /// The TripleDES key is the MD5 of this value, so changing it means strings produced
        /// earlier by EncryptString and EncryptUrlString no longer decrypt.
        /// </summary>
        private const string Passphrase = "PASSPHRASE_PLACEHOLDER";

        #endregion

        #region Hashing

        /// <summary>
        /// Returns a Base-64 string that contains the hash-value of the specified data. 
        /// This method generates a random salt of between 4-7 bytes unless one is specified.
        /// The value that is returned is the Base64 representation of the computed Hash (with the Salt appended).
        /// </summary>
        /// <param name="data"></param>
        /// <param name="salt"></param>
        /// <returns></returns>
        public static string ComputeHash(string data, byte[] salt = null)
        {
            if (salt == null)
            {
                // Generate a salt that is between 4-7 bytes in length...
                System.Random r = new System.Random();
                // The upper bound of Next is exclusive, so the salt is 4 to 7 bytes long.
                int length = r.Next(4, 8);
                salt = new byte[length];
                RNGCryptoServiceProvider csp = new RNGCryptoServiceProvider();
                // Salt bytes are never zero.
                csp.GetNonZeroBytes(salt);
            }

            // Turn the data into bytes...
            byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes(data);

            // Add the salt...
            byte[] dataWithSalt = new byte[(dataBytes.Length + salt.Length)];
            for (int i = 0; i < dataBytes.Length; i++)
            {
                dataWithSalt[i] = dataBytes[i];
            }

            for (int i = 0; i < salt.Length; i++)
            {
                dataWithSalt[(dataBytes.Length + i)] = salt[i];
            }

            // Calculate the hash from the salted data...
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            // MD5 output is always 16 bytes. VerifyHash relies on that fixed length to split the
            // salt back out of a stored value.
            byte[] hash = md5.ComputeHash(dataWithSalt);

            // Append the salt to the hash...
            byte[] hashAndSaltBytes = new byte[hash.Length + salt.Length];

            for (int i = 0; i < hash.Length; i++)
            {
                hashAndSaltBytes[i] = hash[i];
            }

            for (int i = 0; i < salt.Length; i++)
            {
                // Layout is the 16 hash bytes followed by the salt. For example, a 5-byte salt
                // gives 21 bytes, which is 28 Base64 characters.
                hashAndSaltBytes[(hash.Length + i)] = salt[i];
            }

            // Convert the hash + salt bytes to a Base64 string...
            return System.Convert.ToBase64String(hashAndSaltBytes);
        }

        /// <summary>
        /// Compares the specified data with the given hash value, and determines if they represent the same content.
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="HashValue"></param>
        /// <returns></returns>
        public static bool VerifyHash(string Data, string HashValue)
        {
            // Convert the Base64 string into bytes...
            byte[] hashAndSaltBytes = System.Convert.FromBase64String(HashValue);

            // Determine the size of the hash by dividing the number of bits in the hash by 8 (in this case 128/8==16 bytes)...
            int bitCount = 128;
            // 128 / 8 = 16, the MD5 length written by ComputeHash. Every byte from index 16 on is
            // the salt. FromBase64String throws a FormatException on input that is not Base64,
            // rather than returning false.
            int hashBitSize = (bitCount / 8);

            // If the resultant array is smaller than the number of bytes we are expecting...
            if (hashAndSaltBytes.Length < hashBitSize)
            {
                // A stored value of exactly 16 bytes yields an empty array. That array is passed
                // on as a non-null salt, so ComputeHash hashes without salt instead of generating
                // a new one.
                return false;
            }

            // Allocate array to hold the salt...
            byte[] hashBytes = new byte[(hashAndSaltBytes.Length - hashBitSize)];

            // Copy the salt from the hash and the salt bytes array...
            for (int i = 0; i < hashBytes.Length; i++)
            {
                // Copy the bytes NOT at the beginning of the source array to this array...
                hashBytes[i] = hashAndSaltBytes[(hashBitSize + i)];
            }

            // Using the original string and the salt bytes, compute the hash...
            string computedHash = ComputeHash(Data, hashBytes);
            // Recomputing with the same salt reproduces the same bytes, so comparing the whole
            // Base64 strings is enough.
            return HashValue == computedHash;

        }

        #endregion

        #region Encryption and Decryption

        /// <summary>
        /// Encrypts the specified string using the TripleDES cryptology algorithm prepared with the Passphrase defined within this class.
        /// </summary>
        /// <param name="Data"></param>
        /// <returns></returns>
        public static string EncryptString(string Data)
        {
            byte[] encryptedBytes;

            // Create an UTF-8 encoding prepared to handle unicode...
            UTF8Encoding utf8 = new UTF8Encoding();

            // Prepare a MD5 encryption service to hash the password...
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            // The 16-byte MD5 output is used directly as the TripleDES key, which accepts 16-byte
            // keys.
            byte[] tripleDESKey = md5.ComputeHash(utf8.GetBytes(Passphrase));

            // Setup a TripleDES encryption service, providing the key, cipher mode and padding...
            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
            des.Key = tripleDESKey;
            // Mode, padding and key derivation must stay identical in DecryptString, or existing
            // ciphertexts fail to decrypt.
            des.Mode = CipherMode.ECB;
            des.Padding = PaddingMode.PKCS7;

            // Convert the data to encrypt into bytes...
            byte[] dataToEncrypt = utf8.GetBytes(Data);

            // Attempt to encrypt the data...
            try
            {
                ICryptoTransform crypto = des.CreateEncryptor();
                // PKCS7 pads to the next 8-byte block and always adds padding. For example, 5
                // input bytes become 8, and 8 input bytes become 16.
                encryptedBytes = crypto.TransformFinalBlock(dataToEncrypt, 0, dataToEncrypt.Length);
            }
            finally
            {
                // Runs whether or not the transform throws.
                des.Clear();
                md5.Clear();
            }

            // Convert the encrypted bytes into a Base64 string and return it...
            return System.Convert.ToBase64String(encryptedBytes);
        }

        /// <summary>
        /// Decrypts the specified string using the TripleDES cryptology algorithm prepared with the Passphrase defined within this class.
        /// </summary>
        /// <param name="Data"></param>
        /// <returns></returns>
        public static string DecryptString(string Data)
        {
            byte[] decryptedBytes;

            // Create an instance of the UTF8 encoder...
            UTF8Encoding utf8 = new UTF8Encoding();

            // Gather the MD5 encoding key and setup the TripleDES service based on it...
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] tripleDESKey = md5.ComputeHash(utf8.GetBytes(Passphrase));
            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
            des.Key = tripleDESKey;
            des.Mode = CipherMode.ECB;
            des.Padding = PaddingMode.PKCS7;

            // Get the data to decrypt as encrypted bytes...
            byte[] dataToDecrypt = System.Convert.FromBase64String(Data);

            // Decrypt the data...
            try
            {
                ICryptoTransform crypto = des.CreateDecryptor();
                // Input made with another key, or altered input, usually fails the padding check
                // here and throws.
                decryptedBytes = crypto.TransformFinalBlock(dataToDecrypt, 0, dataToDecrypt.Length);
            }
            finally
            {
                des.Clear();
                md5.Clear();
            }

            // Decodes as UTF-8 to mirror the encoding in EncryptString.
            return utf8.GetString(decryptedBytes);
        }

        /// <summary>
        /// Produces base64url: no '=' padding, '+' becomes '-', and '/' becomes '_'. '=' only
        /// appears at the end of Base64, so taking the part before the first '=' drops the padding.
        /// </summary>
        public static string EncryptUrlString(string Data)
        {
            string str = EncryptString(Data);  // first do the normal encryption 

            // then perform the url conversions... 
            str = str.Split('=')[0]; // Remove any trailing '='s 
            str = str.Replace('+', '-'); // 62nd char of encoding 
            str = str.Replace('/', '_'); // 63rd char of encoding 
           
            return str; // Return the result 
        }

        public static string DecryptUrlString(string Data)
        {
            string str = Data;
            // First reconstruct the base64url string into a base64 string via the  
            // inverse of the transformations performed in the public function 
            // EncryptUrlString() above 
            str = str.Replace('-', '+'); // 62nd char of encoding 
            str = str.Replace('_', '/'); // 63rd char of encoding

            // Unpadded Base64 length mod 4 is 0, 2 or 3. For example, 8 encrypted bytes give 12
            // characters ending in one '='. That is trimmed to 11, and 11 % 4 == 3 puts one '='
            // back.
            switch (str.Length % 4) // Pad with trailing '='s
            {
                case 0:
                    break;

                case 2:
                    str += "==";
                    break;

                case 3:
                    str += "=";
                    break;

                default:
                    // A remainder of 1 can never come from Base64, so such input is rejected
                    // before decryption.
                    throw new System.Exception("Illegal base64url string!");
            }

            return DecryptString(str);
        }

        #endregion
    }
}
