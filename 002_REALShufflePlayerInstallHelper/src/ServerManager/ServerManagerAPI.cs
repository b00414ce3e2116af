using System.Collections.Generic;
using SharpShell;
using System.IO;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Windows.Forms;
using System;

namespace ServerManager
{
    /// <summary>
    /// The ServerEntry class represents a discovered server in a dll. 
    /// The Server property my be null as this class is also used to represent corrupt servers.
    /// </summary>
    public class ServerEntry
    {
        /// <summary>
        /// Gets or sets the name of the server.
        /// </summary>
        public string ServerName { get; set; }

        /// <summary>
        /// Gets or sets the server path.
        /// </summary>
        public string ServerPath { get; set; }

        /// <summary>
        /// Gets or sets the type of the server.
        /// </summary>
        public ServerType ServerType {get; set; }
        /// <summary>
        /// Gets or sets the CLSID.
        /// </summary>
        public System.Guid ClassId {get; set;}

        public ISharpShellServer Server { get; set; }

        /// <summary>
        /// Reads the assembly manifest at ServerPath; a missing file or a non-.NET file throws.
        /// "Signed" only means a public key is present, not that a signature was checked.
        /// </summary>
        public string GetSecurityStatus()
        {
            // Get the assembly
            System.Reflection.AssemblyName assemblyName = System.Reflection.AssemblyName.GetAssemblyName(ServerPath);

            // Get the public key
            byte[] publicKey = assemblyName.GetPublicKey();
            if (publicKey == null || publicKey.Length <= 0)
                return "Not Signed";

            return "Signed";
        }
    }

    /// <summary>
    /// Server Manager Api offers an abstraction from discovering services in a dll.
    /// </summary>
    public static class ServerManagerApi
    {
        /// <summary>
        /// Loads the servers in the specified dll.
        /// </summary>
        /// <param name="path">The path of the dll to load servers from.</param>
        /// <returns>A list of discovered servers.</returns>
        public static IEnumerable<ServerEntry> LoadServers(string path)
        {
            //  Create an empty list to hold entries.
            var entries = new List<ServerEntry>();
            try
            {
                //  Create the AssemblyCatalog, CompositionContainer and 
                //  get all the exports.
                var catalog = new AssemblyCatalog(Path.GetFullPath(path));
                var container = new CompositionContainer(catalog);
                // Exports are lazy; reading Value below constructs each server, and a throwing
                // constructor ends the loop.
                var exports = container.GetExports<ISharpShellServer>();

                //  For each export, we have a server.
                var servers = exports.Select(lazy => lazy.Value);
                foreach (ISharpShellServer server in servers)
                {
                    //  Now we have the server, let's add it to the list.
                    entries.Add(new ServerEntry { ServerName = server.DisplayName, ServerPath = path, ServerType = server.ServerType, ClassId = server.ServerClsid, Server = server });
                }
            }
            catch (Exception)
            {
                // Servers added before the failure stay in the list. The box is modal, so a caller
                // with no one at the screen waits until it is dismissed.
                MessageBox.Show("The file '" + Path.GetFileName(path) + "' is not a SharpShell Server.", "Warning");
            }
                
            //  Return all entries found.
            return entries;
        }

    }
}
