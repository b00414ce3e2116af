// A stand-in for REALShufflePlayerShellExtension.dll, the player's shell extension, which is not in
// this repository: one SharpShell server with a fixed class id, exported for MEF as the helpers
// look for it. The helpers' builds copy it beside their exe files.
using System;
using System.ComponentModel.Composition;
using SharpShell;

namespace REALShufflePlayerShellExtension
{
    [Export(typeof(ISharpShellServer))]
    public class ShellExtensionServer : ISharpShellServer
    {
        public string DisplayName
        {
            get { return "REAL Shuffle Player"; }
        }

        public ServerType ServerType
        {
            get { return ServerType.ShellContextMenu; }
        }

        public Guid ServerClsid
        {
            get { return new Guid("1a3dc3e0-e381-46f5-93cc-26f908ca07fc"); }
        }
    }
}
