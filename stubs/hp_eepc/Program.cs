// Stand-in for hp_eepc.exe, the encryption client setup that the wrapper runs from its start-up
// folder. It installs nothing: it registers the client as installed, the way its setup does, with
// an Uninstall key under HKLM whose DisplayName the wrapper's other-encryption check knows, and
// exits with 0.
using Microsoft.Win32;

namespace hp_eepc
{
    internal static class Program
    {
        private static int Main()
        {
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{McAfee-Endpoint-Encryption-Client}", "DisplayName", "McAfee Endpoint Encryption for PCs");
            return 0;
        }
    }
}
