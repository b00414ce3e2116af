using System;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;

namespace REALShufflePlayerInstallHelper
{
    public class CollectedData
    {
        public string OS { get; set; }
        public string language { get; set; }
        public string anonID { get; set; }

        public CollectedData()
        {
            OS = Environment.OSVersion.ToString();
            var cultureInfo = System.Globalization.CultureInfo.InstalledUICulture;
            language = cultureInfo.Name;
            // Only a hash of the account name is sent; the same account always gives the same ID.
            anonID = CalculateMD5Hash(WindowsIdentity.GetCurrent().Name);
        }

        /// <summary>
        /// Returns 32 uppercase hex digits, two for each of the 16 MD5 bytes.
        /// </summary>
        public string CalculateMD5Hash(string input)
        {
            // step 1, calculate MD5 hash from input
            MD5 md5 = MD5.Create();
            byte[] inputBytes = Encoding.UTF8.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);

            // step 2, convert byte array to hex string
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                // "X2" pads each byte to two digits, so 10 becomes "0A".
                sb.Append(hash[i].ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
