// A stand-in for the SharpShell library (shell extension servers written in .NET). It has only the
// members that the two helpers and the extension stand-in call, and does their registry work for
// real, in the registry view that the RegistrationType names.
using System;
using Microsoft.Win32;

namespace SharpShell
{
    /// <summary>
    /// The kinds of shell extension server; each kind has its own handler entry.
    /// </summary>
    public enum ServerType
    {
        None,
        ShellContextMenu
    }

    /// <summary>
    /// A shell extension server, as found through its MEF export.
    /// </summary>
    public interface ISharpShellServer
    {
        string DisplayName { get; }
        ServerType ServerType { get; }
        Guid ServerClsid { get; }
    }
}

namespace SharpShell.ServerRegistration
{
    /// <summary>
    /// The registry view to write: that of a 32-bit or of a 64-bit OS.
    /// </summary>
    public enum RegistrationType
    {
        OS32Bit,
        OS64Bit
    }

    /// <summary>
    /// Installs (the COM server entry) and registers (the shell's entries) a server; the Un... calls
    /// remove exactly what these write.
    /// </summary>
    public static class ServerRegistrationManager
    {
        private const string ApprovedKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Shell Extensions\Approved";

        public static void InstallServer(ISharpShellServer server, RegistrationType registrationType, bool codeBase)
        {
            Type type = server.GetType();
            using (RegistryKey classes = OpenBaseKey(RegistryHive.ClassesRoot, registrationType))
            using (RegistryKey classKey = classes.CreateSubKey(ClassKey(server)))
            using (RegistryKey inproc = classKey.CreateSubKey("InprocServer32"))
            {
                classKey.SetValue(null, server.DisplayName);
                inproc.SetValue(null, "mscoree.dll");
                inproc.SetValue("ThreadingModel", "Both");
                inproc.SetValue("Assembly", type.Assembly.FullName);
                inproc.SetValue("Class", type.FullName);
                inproc.SetValue("RuntimeVersion", type.Assembly.ImageRuntimeVersion);
                if (codeBase)
                    inproc.SetValue("CodeBase", type.Assembly.CodeBase);
            }
        }

        public static void UninstallServer(ISharpShellServer server, RegistrationType registrationType)
        {
            using (RegistryKey classes = OpenBaseKey(RegistryHive.ClassesRoot, registrationType))
                classes.DeleteSubKeyTree(ClassKey(server), false);
        }

        public static void RegisterServer(ISharpShellServer server, RegistrationType registrationType)
        {
            using (RegistryKey machine = OpenBaseKey(RegistryHive.LocalMachine, registrationType))
            using (RegistryKey approved = machine.CreateSubKey(ApprovedKey))
                approved.SetValue(server.ServerClsid.ToString("B"), server.DisplayName);

            string handler = HandlerKey(server);
            if (handler == null)
                return;
            using (RegistryKey classes = OpenBaseKey(RegistryHive.ClassesRoot, registrationType))
            using (RegistryKey handlerKey = classes.CreateSubKey(handler))
                handlerKey.SetValue(null, server.ServerClsid.ToString("B"));
        }

        public static void UnregisterServer(ISharpShellServer server, RegistrationType registrationType)
        {
            using (RegistryKey machine = OpenBaseKey(RegistryHive.LocalMachine, registrationType))
            using (RegistryKey approved = machine.OpenSubKey(ApprovedKey, true))
            {
                if (approved != null)
                    approved.DeleteValue(server.ServerClsid.ToString("B"), false);
            }

            string handler = HandlerKey(server);
            if (handler == null)
                return;
            using (RegistryKey classes = OpenBaseKey(RegistryHive.ClassesRoot, registrationType))
                classes.DeleteSubKeyTree(handler, false);
        }

        private static RegistryKey OpenBaseKey(RegistryHive hive, RegistrationType registrationType)
        {
            return RegistryKey.OpenBaseKey(hive, registrationType == RegistrationType.OS64Bit ? RegistryView.Registry64 : RegistryView.Registry32);
        }

        private static string ClassKey(ISharpShellServer server)
        {
            return @"CLSID\" + server.ServerClsid.ToString("B");
        }

        /// <summary>
        /// The handler entry of the server's kind, for every file type; null for a kind with none.
        /// </summary>
        private static string HandlerKey(ISharpShellServer server)
        {
            switch (server.ServerType)
            {
                case ServerType.ShellContextMenu:
                    return @"*\shellex\ContextMenuHandlers\" + server.DisplayName;
                default:
                    return null;
            }
        }
    }
}
