// Stand-in for the Windows Script Host Object Model (IWshRuntimeLibrary), a COM library that Mono
// cannot load. Only the URL shortcut that the wrapper makes is here: CreateShortcut gives an
// IWshURLShortcut, and Save writes the Internet shortcut file at the path given.
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface WshShell
    {
        object CreateShortcut(string PathLink);
    }

    public interface IWshURLShortcut
    {
        string TargetPath { get; set; }

        void Save();
    }

    public class WshShellClass : WshShell
    {
        public object CreateShortcut(string PathLink)
        {
            return new WshURLShortcut(PathLink);
        }
    }

    internal class WshURLShortcut : IWshURLShortcut
    {
        private readonly string path;

        internal WshURLShortcut(string path)
        {
            this.path = path;
        }

        public string TargetPath { get; set; }

        public void Save()
        {
            File.WriteAllText(path, "[InternetShortcut]\r\nURL=" + TargetPath + "\r\n");
        }
    }
}
