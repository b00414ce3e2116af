/*
 * Bundles one server's display name, file path, type, class id and live instance, as built by
 * LoadServers. It can also report whether the assembly at ServerPath carries a strong-name public
 * key.
 */
using System;
using System.Reflection;

namespace ServerManager
{
    /// <summary>
    /// Defines an entry for a server.
    /// </summary>
    public class ServerEntry
    {
        /// <summary>
        /// Gets or sets the display name of the server.
        /// </summary>
        public string ServerName { get; set; }
        /// <summary>
        /// Gets or sets the server file path.
        /// </summary>
        public string ServerPath { get; set; }
        /// <summary>
        /// Gets or sets the type of the server.
        /// </summary>
        public SharpShell.ServerType ServerType { get; set; }
        /// <summary>
        /// Gets or sets the server class id.
        /// </summary>
        public Guid ClassId { get; set; }
        /// <summary>
        /// Gets or sets the server instance.
        /// </summary>
        public SharpShell.ISharpShellServer Server { get; set; }
        /// <summary>
        /// Check Signing Security
        /// </summary>
        /// <returns></returns>
        public string GetSecurityStatus()
        {
            // GetAssemblyName reads only the assembly's metadata without loading it. It throws if
            // ServerPath is missing or does not name a .NET assembly, and the exception reaches
            // the caller.
            AssemblyName aName = AssemblyName.GetAssemblyName(ServerPath);

            byte[] key = aName.GetPublicKey();

            // An assembly with no strong name gives a null or empty key, so both cases count as
            // unsigned. Any non-empty key returns "Signed"; the key itself is never checked.
            if (key == null || key.Length <= 0)
            {
                return "Not Signed";
            }
            else
            {
                return "Signed";
            }
        }
    }
}
