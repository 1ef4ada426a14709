/*
 * Saves objects to PlayerPrefs as AES-encrypted JSON and loads them back. SaveEncryptedObject
 * turns the value into JSON with UnityJson, encrypts it, and stores the IV followed by the
 * ciphertext as one Base64 string. LoadEncryptedObject splits the IV off the front and reverses
 * the steps. Both methods take their cipher from CreateAes, so the key, mode and padding must stay
 * the same or records saved earlier stop loading.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using HyperCasual.Storages;

namespace HyperCasual
{
    public static class IOUtility
    {
        /// <summary>
        /// Objects kept in PlayerPrefs as encrypted JSON: AES with a key made from this app's
        /// passphrase, a fresh IV in front of each record, all in Base64.
        /// </summary>
        public static class PlayerPrefs
        {
            private const string Passphrase = "HyperCasual.IOUtility.PlayerPrefs";

            public static void SaveEncryptedObject<T>(string key, T value)
            {
                // typeof(T) is passed as the declared type, so a value whose runtime type is a
                // subtype carries its type name in the JSON and loads as that subtype.
                byte[] plain = Encoding.UTF8.GetBytes(UnityJson.ToJson(value, typeof(T)));
                using (var aes = CreateAes())
                {
                    // A new random IV on every save means that saving the same value twice gives
                    // different strings.
                    aes.GenerateIV();
                    using (var encryptor = aes.CreateEncryptor())
                    {
                        byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                        // The layout is the IV (16 bytes for AES) and then the ciphertext; loading
                        // takes the IV length from BlockSize, so the two must agree.
                        byte[] record = new byte[aes.IV.Length + cipher.Length];
                        Buffer.BlockCopy(aes.IV, 0, record, 0, aes.IV.Length);
                        Buffer.BlockCopy(cipher, 0, record, aes.IV.Length, cipher.Length);
                        UnityEngine.PlayerPrefs.SetString(key, Convert.ToBase64String(record));
                    }
                }
                UnityEngine.PlayerPrefs.Save();
            }

            /// <summary>
            /// Returns default(T) when the key is absent or the record cannot be read.
            /// </summary>
            public static T LoadEncryptedObject<T>(string key)
            {
                if (!UnityEngine.PlayerPrefs.HasKey(key))
                {
                    return default;
                }
                try
                {
                    byte[] record = Convert.FromBase64String(UnityEngine.PlayerPrefs.GetString(key));
                    using (var aes = CreateAes())
                    {
                        int ivLength = aes.BlockSize / 8;
                        byte[] iv = new byte[ivLength];
                        Buffer.BlockCopy(record, 0, iv, 0, ivLength);
                        aes.IV = iv;
                        using (var decryptor = aes.CreateDecryptor())
                        {
                            // A record shorter than 16 bytes makes BlockCopy throw
                            // ArgumentException, and a wrong key or altered bytes usually fail the
                            // PKCS7 padding check with CryptographicException; both are caught
                            // below and give default.
                            byte[] plain = decryptor.TransformFinalBlock(record, ivLength, record.Length - ivLength);
                            return (T)UnityJson.FromJson(Encoding.UTF8.GetString(plain), typeof(T));
                        }
                    }
                }
                catch (Exception e) when (e is CryptographicException || e is FormatException || e is ArgumentException || e is InvalidCastException || e is System.Text.Json.JsonException)
                {
                    return default;
                }
            }

            public static void DeleteEncryptedKey(string key)
            {
                UnityEngine.PlayerPrefs.DeleteKey(key);
                UnityEngine.PlayerPrefs.Save();
            }

            private static Aes CreateAes()
            {
                var aes = Aes.Create();
                // SHA-256 of the passphrase gives 32 bytes, so the cipher is AES-256, and every
                // call builds the same key.
                aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(Passphrase));
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                return aes;
            }
        }
    }
}
