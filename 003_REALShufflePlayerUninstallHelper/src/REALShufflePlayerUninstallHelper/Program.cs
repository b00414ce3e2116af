/*
 * Runs the uninstall clean-up as four independent steps, each in its own try block so that a
 * failure never stops the later ones. It first unregisters and uninstalls every shell server
 * exported by the extension DLL beside this executable. It then deletes a saved path file under
 * the roaming application data folder and posts a record built from CollectedData plus a version
 * argument to a Parse class. Finally it deletes the DLL; this must come last because LoadServers
 * reads that file.
 */
using System;
using System.IO;
using Parse;
using ServerManager;
using SharpShell.ServerRegistration;
using System.Windows.Forms;
using System.Reflection;

namespace REALShufflePlayerUninstallHelper
{
    class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                var servers = ServerManagerApi.LoadServers(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\REALShufflePlayerShellExtension.dll");
                foreach (var serverEntry in servers)
                {
                    // The registration type follows the operating system's bitness, not this
                    // process's, so the 64-bit registration is used even when the helper runs as
                    // 32-bit.
                    if (Environment.Is64BitOperatingSystem)
                    {
                        ServerRegistrationManager.UnregisterServer(serverEntry.Server, RegistrationType.OS64Bit);
                        ServerRegistrationManager.UninstallServer(serverEntry.Server, RegistrationType.OS64Bit);
                    }
                    else
                    {
                        ServerRegistrationManager.UnregisterServer(serverEntry.Server, RegistrationType.OS32Bit);
                        ServerRegistrationManager.UninstallServer(serverEntry.Server, RegistrationType.OS32Bit);
                    }
                }
            }
            catch (Exception)
            {
                // Only this step sets a failure exit code. LoadServers handles its own load errors
                // and returns an empty list, so this catch sees only failures during
                // unregistration or uninstallation.
                Environment.ExitCode = 1;
            }

            try
            {
                File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\REAL Shuffle Player\path.info");
            }
            catch (Exception)
            {
            }

            try
            {
                string param = String.Empty;

                foreach (var item in args)
                {
                    if (item.Contains("Version"))
                    {
                        // The first seven characters are dropped, so an argument "Version1.2"
                        // yields "1.2". When several arguments match, the last one wins.
                        param = item.Remove(0, 7);
                    }
                }
                CollectedData cData = new CollectedData();
                ParseClient client = new ParseClient("YOUR_PARSE_APPLICATION_ID", "YOUR_PARSE_REST_API_KEY", "YOUR_PARSE_MASTER_KEY", 10000);

                ParseObject dataObject = new ParseObject("uninstallClass");

                dataObject["OS"] = cData.OS;
                dataObject["Language"] = cData.language;
                dataObject["anonId"] = cData.anonID;

                // With no matching argument, param stays empty and "Unknown" is sent.
                if (param != string.Empty)
                {
                    dataObject["Version"] = param;
                }
                else
                {
                    dataObject["Version"] = "Unknown";
                }

                // Wait blocks until the upload task finishes, so the process cannot exit first.
                // Any failure is rethrown here and ignored by the empty catch.
                client.CreateObject(dataObject).Wait();

            }
            catch (Exception)
            {
            }

            try
            {
                File.Delete(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\REALShufflePlayerShellExtension.dll");
            }
            catch { }
        }            
    }

    
}
