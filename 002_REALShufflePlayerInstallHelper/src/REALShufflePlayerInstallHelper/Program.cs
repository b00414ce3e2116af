using ServerManager;
using SharpShell.ServerRegistration;
using System;
using System.Collections.Generic;
using System.Linq;
using Parse;

namespace REALShufflePlayerInstallHelper
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                string location = System.Reflection.Assembly.GetExecutingAssembly().Location;
                // The extension DLL must sit beside this executable; if it cannot be loaded, a
                // warning is shown and the empty list registers nothing.
                IEnumerable<ServerEntry> servers = ServerManagerApi.LoadServers(System.IO.Path.GetDirectoryName(location) + @"\REALShufflePlayerShellExtension.dll");
                foreach(ServerEntry entry in servers)
                {
                    // The registration view follows the OS bitness, not this process's bitness.
                    if (Environment.Is64BitOperatingSystem)
                    {
                        ServerRegistrationManager.RegisterServer(entry.Server, RegistrationType.OS64Bit);
                        ServerRegistrationManager.InstallServer(entry.Server, RegistrationType.OS64Bit, true);
                    } else {
                        ServerRegistrationManager.RegisterServer(entry.Server, RegistrationType.OS32Bit);
                        ServerRegistrationManager.InstallServer(entry.Server, RegistrationType.OS32Bit, true);
                    }
                }
            }
            catch(Exception)
            {
                Environment.ExitCode = 1;
            }

            // This runs even when registration failed: the block above only sets the exit code.
            try
            {
                string version = string.Empty;
                foreach (string arg in args)
                {
                    // The first seven characters, the length of "Version", are cut off:
                    // "Version1.2.3" gives "1.2.3". If several arguments match, the last one wins.
                    if (arg.Contains("Version"))
                    {
                        version = arg.Remove(0, 7);
                    }
                }

                CollectedData cData = new CollectedData();
                var client = new ParseClient("YOUR_PARSE_APPLICATION_ID", "YOUR_PARSE_API_KEY", "YOUR_PARSE_MASTER_KEY", 10000);

                ParseObject instClass = new ParseObject("installClass");
                instClass["OS"] = cData.OS;
                instClass["Language"] = cData.language;
                instClass["anonId"] = cData.anonID;
                if (version != string.Empty)
                {
                    instClass["Version"] = version;
                } else {
                    instClass["Version"] = "Unknown";
                }

                client.CreateObject(instClass).Wait();

            } catch (Exception)
            {

            }

        }
    }
}
