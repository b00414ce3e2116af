/*
 * Gathers the OS version string, the installed UI culture name and an MD5 hex digest of the
 * current Windows account name when constructed, exposing them as settable properties for upload.
 */
using System;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Security.Cryptography;
using System.Security.Principal;


namespace REALShufflePlayerUninstallHelper
{
    public class CollectedData
    {
        public CollectedData()
        {
            this.OS = Environment.OSVersion.ToString();

            CultureInfo ci = CultureInfo.InstalledUICulture;
            this.language = ci.Name;

            this.anonID = CalculateMD5Hash(WindowsIdentity.GetCurrent().Name);
        }
        public string CalculateMD5Hash(string input)
        {
            // step 1, calculate MD5 hash from input
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);

            // step 2, convert byte array to hex string
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                // "X2" gives two uppercase hex digits per byte, so a value of 10 becomes "0A" and
                // the 16-byte MD5 hash always yields 32 characters.
                sb.Append(hash[i].ToString("X2"));
            }
            return sb.ToString();
        }

        public string OS { get; set; }
        public string language { get; set; }
        public string anonID { get; set; }
    }

}
