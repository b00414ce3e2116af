/*
 * Loads an assembly into a MEF assembly catalog and asks a composition container for every export
 * of the server interface. Each instance becomes a ServerEntry whose metadata is copied from the
 * instance and whose path is the string passed in. Any exception shows a warning box and returns
 * the entries collected so far, which is an empty list when loading fails. Callers therefore never
 * see an exception from this method.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ServerManager
{
    /// <summary>
    /// Exposes the functions of the Server Manager in a DLL format.
    /// </summary>
    public static class ServerManagerApi
    {
        /// <summary>
        /// Loads the servers from a path.
        /// </summary>
        /// <param name="path">The server path.</param>
        /// <returns>A list of the servers loaded.</returns>
        public static IEnumerable<ServerEntry> LoadServers(string path)
        {
            var serverList = new List<ServerEntry>();

            try
            {
                //  Create a new assembly catalog and container.
                var assemblyCatalog = new AssemblyCatalog(Path.GetFullPath(path));
                var compositionContainer = new CompositionContainer(assemblyCatalog);

                //  Load exported servers here, and add then to the server list.
                var servers = compositionContainer.GetExports<SharpShell.ISharpShellServer>();

                // Reading Value creates each exported instance at this point, so an error in a
                // server's constructor is caught by the handler below.
                foreach (var lazyServer in servers.Select(st => st.Value))
                {
                    //  Add each server to the list as a server entry.
                    serverList.Add(new ServerEntry
                    {
                        ServerName = lazyServer.DisplayName,
                        ServerPath = path,
                        ServerType = lazyServer.ServerType,
                        ClassId = lazyServer.ServerClsid,
                        Server = lazyServer
                    });
                }
            }
            catch (Exception)
            {
                // Because a MessageBox is shown, this method needs a UI-capable thread; Program's
                // Main is marked STAThread.
                MessageBox.Show(string.Format("The file '{0}' is not a SharpShell Server.", Path.GetFileName(path)), "Warning");
            }

            return serverList;
        }
    }
}
