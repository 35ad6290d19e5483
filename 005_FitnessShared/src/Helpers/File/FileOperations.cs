/*
 * Saves and loads one serialized object as an encrypted JSON file named after a caller-chosen key,
 * after asking for storage permission. Backup serializes to JSON, encrypts with AES under a key
 * derived by PBKDF2 from a constant passphrase, and hands the text to the platform IFile service.
 * Restore reads the same file name, decrypts and deserializes it. The stored text is the Base64
 * ciphertext, a semicolon, then the Base64 IV, so Decrypt can rebuild both inputs from the file
 * alone. Failures are reported and turned into false or default instead of being thrown.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Fitness.Shared.Components;
using Fitness.Shared.Resx;
using FreshMvvm;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Fitness.Shared.Helpers.File
{
    public static class FileOperations
    {
        /// <summary>
        /// Returns true only when permission is granted, data is non-null, the JSON is non-blank
        /// and the file service reports a successful save. A denied permission shows an alert and
        /// returns false.
        /// </summary>
        public static async Task<bool> Backup<T>(T data, string objName, IPageModelCoreMethods userDialog, Page page = null)
        {
            var success = false;

            try
            {
                EventComponent.TrackEvent("Backup");
                var permissionStorage = await PermissionComponent.GetPermissions(new Permissions.StorageWrite());
                if (permissionStorage == PermissionStatus.Granted)
                {
                    if (data != null)
                    {
                        string dataJson = JsonComponent.SerializeObject(data);
                        string fileName = $"backup_{ objName }.json";

                        if (!string.IsNullOrWhiteSpace(dataJson))
                        {
                            // Encrypt is this class's own extension method. Each call uses a fresh
                            // random IV, so backing up the same data twice gives different file
                            // contents.
                            success = await DependencyService.Get<IFile>().Save(fileName, dataJson.Encrypt("ENCRYPTION_KEY_PLACEHOLDER"));
                        }
                    }
                }
                else
                {
                    await userDialog.DisplayAlert(AppRes.StorageDenied, AppRes.TryAgain, AppRes.OK);
                }
            }
            catch (Exception ex)
            {
                success = false;
                // The data object itself goes to the report as context for the failure.
                ExceptionComponent.Report(ex, objName, data);
            }
            return success;
        }

        /// <summary>
        /// Returns default(T) when permission is denied, the file is missing or blank, or
        /// decryption or parsing throws. The raw file text, if it was read, is passed to the error
        /// report.
        /// </summary>
        public static async Task<T> Restore<T>(string objName, IPageModelCoreMethods userDialog)
        {
            T data = default(T);
            string text = null;
            try
            {
                var permissionStorage = await PermissionComponent.GetPermissions(new Permissions.StorageRead());
                if (permissionStorage == PermissionStatus.Granted)
                {
                    string fileName = $"backup_{ objName }.json";
                    text = await DependencyService.Get<IFile>().Read(fileName); ;

                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        var dataJson = text.Decrypt("ENCRYPTION_KEY_PLACEHOLDER");
                        data = JsonComponent.DeserializeObject<T>(dataJson);
                    }
                }
                else
                {
                    await userDialog.DisplayAlert(AppRes.StorageDenied, AppRes.TryAgain, AppRes.OK);
                }
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex, objName, text);
            }
            return data;
        }

        public static void Log(string data)
        {
        }

        private static byte[] AesEncryptStringToBytes(string plainText, byte[] key, byte[] iv)
        {
            try
            {
                // Check arguments.
                if (plainText == null || plainText.Length <= 0)
                    throw new ArgumentNullException(nameof(plainText));
                if (key == null || key.Length == 0)
                    throw new ArgumentNullException(nameof(key));
                if (iv == null || iv.Length == 0)
                    throw new ArgumentNullException(nameof(iv));
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex);
            }

            byte[] encrypted;

            // Create an Aes object with the specified key and IV.
            using (var aesAlg = Aes.Create())
            {
                aesAlg.Key = key;
                aesAlg.IV = iv;

                // Create an encryptor to perform the stream transform.
                var encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for encryption.
                using (var msEncrypt = new MemoryStream())
                {
                    using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (var swEncrypt = new StreamWriter(csEncrypt))
                        {
                            //Write all data to the stream.
                            swEncrypt.Write(plainText);
                        }
                        // ToArray runs only after the writer's using block, because disposing the
                        // writer closes the CryptoStream, which writes the final padded block.
                        // Reading the buffer earlier would miss that tail, while
                        // MemoryStream.ToArray still works after the stream is closed.
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }

            // Return the encrypted bytes from the memory stream.
            return encrypted;
        }

        private static string AesDecryptStringFromBytes(byte[] cipherText, byte[] key, byte[] iv)
        {
            try
            {
                // Check arguments.
                if (cipherText == null || cipherText.Length == 0)
                    throw new ArgumentNullException(nameof(cipherText));
                if (key == null || key.Length == 0)
                    throw new ArgumentNullException(nameof(key));
                if (iv == null || iv.Length == 0)
                    throw new ArgumentNullException(nameof(iv));
            }
            catch (Exception ex)
            {
                ExceptionComponent.Report(ex);
            }

            // Declare the string used to hold
            // the decrypted text.
            string plaintext = null;

            // Create an Aes object
            // with the specified key and IV.
            using (var aesAlg = Aes.Create())
            {
                aesAlg.Key = key;
                aesAlg.IV = iv;

                // Create a decryptor to perform the stream transform.
                var decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                // Decryption needs the same key and IV used when encrypting. A different key
                // normally fails the padding check with a CryptographicException, which Restore
                // catches.
                using (var msDecrypt = new MemoryStream(cipherText))
                {
                    using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (var srDecrypt = new StreamReader(csDecrypt))
                        {
                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }

            return plaintext;
        }

        /// <summary>
        /// Derives key bytes with PBKDF2 through Rfc2898DeriveBytes, using 300 iterations and a
        /// constant salt. The same password always yields the same bytes, which lets Decrypt
        /// rebuild the key without storing it; 32 bytes gives an AES-256 key.
        /// </summary>
        static byte[] CreateKey(string password, int keyBytes = 32)
        {
            const int Iterations = 300;
            var salt = Encoding.UTF8.GetBytes("SALT_PLACEHOLDER");
            var keyGenerator = new Rfc2898DeriveBytes(password, salt, Iterations);
            return keyGenerator.GetBytes(keyBytes);
        }

        static string Encrypt(this string clearValue, string encryptionKey)
        {
            using (var aesAlg = Aes.Create())
            {
                // Only the key is replaced, so the IV that Aes.Create generated at random is kept;
                // it is both used for encryption and appended to the result.
                aesAlg.Key = CreateKey(encryptionKey, 32);
                var ivStr = Convert.ToBase64String(AesEncryptStringToBytes(clearValue, aesAlg.Key, aesAlg.IV));
                // Output layout is Base64 ciphertext, then ';', then the Base64 IV. The Base64
                // alphabet has no ';', so the first semicolon always separates the two parts.
                var result = ivStr + ';' + Convert.ToBase64String(aesAlg.IV);

                return result;
            }
        }

        static string Decrypt(this string encryptedValue, string encryptionKey)
        {
            string decoded = null;
            // Splits at the first ';': the text after it is the IV and the text before it is the
            // ciphertext. Without a ';', IndexOf returns -1 and the Substring on the next line
            // throws ArgumentOutOfRangeException.
            var iv = encryptedValue.Substring(encryptedValue.IndexOf(';') + 1, encryptedValue.Length - encryptedValue.IndexOf(';') - 1);
            encryptedValue = encryptedValue.Substring(0, encryptedValue.IndexOf(';'));

            decoded = AesDecryptStringFromBytes(Convert.FromBase64String(encryptedValue), CreateKey(encryptionKey, 32), Convert.FromBase64String(iv));

            return decoded;
        }
    }
}
