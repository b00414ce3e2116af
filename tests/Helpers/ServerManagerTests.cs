/*
 * Loads the install and uninstall helper assemblies side by side through extern aliases and checks
 * that their copies of the server-loading and data-collection code agree. The first test reads the
 * server list from the shell extension DLL next to the tests and the signing status of that DLL
 * and of mscorlib. The second checks the system facts and the account-name hash that each helper's
 * CollectedData gathers when it is constructed.
 */
extern alias Install;
extern alias Uninstall;
using System;
using System.IO;
using System.Linq;
using System.Security.Principal;
using SharpShell;
using Xunit;

namespace Tests.Helpers
{
    public class ServerManagerTests
    {
        // The extension stand-in that the helpers' builds copy beside them (and so beside these
        // tests) holds one server.
        [Fact]
        public void LoadServersListsTheServersOfTheDllAndTellsItsSigning()
        {
            string dll = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "REALShufflePlayerShellExtension.dll");
            // Single fails the test unless exactly one server is found.
            var installEntry = Install::ServerManager.ServerManagerApi.LoadServers(dll).Single();
            var uninstallEntry = Uninstall::ServerManager.ServerManagerApi.LoadServers(dll).Single();

            Assert.Equal(new Guid("1a3dc3e0-e381-46f5-93cc-26f908ca07fc"), installEntry.ClassId);
            Assert.Equal(installEntry.ClassId, uninstallEntry.ClassId);
            // Some properties are read from one helper only while ClassId is compared across both,
            // so each loader is checked against the other.
            Assert.Equal(ServerType.ShellContextMenu, uninstallEntry.ServerType);
            Assert.Equal("REAL Shuffle Player", uninstallEntry.ServerName);
            Assert.Equal("Not Signed", installEntry.GetSecurityStatus());
            Assert.Equal("Not Signed", uninstallEntry.GetSecurityStatus());
            // mscorlib has a strong name.
            string signed = typeof(object).Assembly.Location;
            // A bare ServerEntry with only ServerPath set is enough for GetSecurityStatus.
            Assert.Equal("Signed", new Install::ServerManager.ServerEntry { ServerPath = signed }.GetSecurityStatus());
            Assert.Equal("Signed", new Uninstall::ServerManager.ServerEntry { ServerPath = signed }.GetSecurityStatus());
        }

        [Fact]
        public void CollectedDataHoldsOsCultureAndTheAccountNameHash()
        {
            var install = new Install::REALShufflePlayerInstallHelper.CollectedData();
            var uninstall = new Uninstall::REALShufflePlayerUninstallHelper.CollectedData();

            Assert.Equal(Environment.OSVersion.ToString(), install.OS);
            Assert.Equal(System.Globalization.CultureInfo.InstalledUICulture.Name, uninstall.language);
            // The MD5 of "" has a zero byte, printed as "00".
            Assert.Equal("D41D8CD98F00B204E9800998ECF8427E", install.CalculateMD5Hash(""));
            Assert.Equal("D41D8CD98F00B204E9800998ECF8427E", uninstall.CalculateMD5Hash(""));
            // Checking each helper's anonID against the other helper's hash function shows that
            // both hash the current account name the same way.
            Assert.Equal(install.CalculateMD5Hash(WindowsIdentity.GetCurrent().Name), uninstall.anonID);
            Assert.Equal(uninstall.CalculateMD5Hash(WindowsIdentity.GetCurrent().Name), install.anonID);
        }
    }
}
