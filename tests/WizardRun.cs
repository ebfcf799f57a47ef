/*
 * Runs the built Wrapper.exe under Mono in surroundings of its own: each run gets a fresh temp
 * folder whose home, tmp, reg and wmi subfolders become HOME, TMPDIR, MONO_REGISTRY_PATH and
 * WMI_DATA, and PATH looks in the stubs folder first. Calls go in order: construct, edit WMI data
 * or registry, optionally StartServer, Start, Answer each window, WaitForExit, Dispose. Answer
 * finds windows by title with xdotool and sends keys, while both processes' stdout and stderr
 * collect asynchronously into locked StringBuilders. Results are read back from files: the log,
 * the desktop shortcut and Mono's registry XML. The assembly attribute keeps tests from running in
 * parallel, so runs never share the display at once.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Wrapper.Tests
{
    /// <summary>
    /// One start of the built Wrapper.exe as the README does it, with a WMI data folder, registry,
    /// HOME and temp folder of its own and, if asked, a fresh stand-in server; each window is
    /// answered through xdotool as a person would.
    /// </summary>
    internal sealed class WizardRun : IDisposable
    {
        public const string Mail = "root.admin@ixvevo.net";
        /// <summary>
        /// Tests put this name in place of "{m}" in seeds and expected calls.
        /// </summary>
        public static readonly string Machine = Environment.MachineName;
        private static readonly string TestBin = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Four levels up from the test binaries, for example from tests/bin/Debug/net48 to the
        /// folder holding src, stubs and tests.
        /// </summary>
        private static readonly string Root = Path.GetFullPath(Path.Combine(TestBin, "..", "..", "..", ".."));
        /// <summary>
        /// The configuration folder, such as Debug, so program and server come from the same
        /// configuration as the tests.
        /// </summary>
        private static readonly string Configuration = new DirectoryInfo(TestBin).Parent.Name;
        public static readonly string ProgramDir = Path.Combine(Root, "src", "bin", Configuration, "net48");

        /// <summary>
        /// A new GUID per run keeps each run's files apart; Dispose deletes the folder.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "wrapper-test-" + Guid.NewGuid().ToString("N"));
        private readonly StringBuilder output = new StringBuilder();
        private readonly StringBuilder serverOutput = new StringBuilder();
        private Process wrapper;
        /// <summary>
        /// Set at the first window found; from then on a crash is no longer met by restarting the
        /// wizard.
        /// </summary>
        private bool answered;
        private Process server;

        public WizardRun()
        {
            // HOME points at home, so home/Desktop is where the shortcut is looked for.
            foreach (string folder in new[] { "home/Desktop", "reg", "tmp", "wmi" })
            {
                Directory.CreateDirectory(Path.Combine(Dir, folder));
            }
            // The WMI classes are copied so that SetWmi edits this run's copy only.
            foreach (string file in Directory.GetFiles(Path.Combine(Root, "stubs", "wmi")))
            {
                File.Copy(file, Path.Combine(Dir, "wmi", Path.GetFileName(file)));
            }
        }

        public string Output
        {
            // The lock matches the one the output handlers take as they append from other threads.
            get { lock (output) return output.ToString(); }
        }

        public string ServerOutput
        {
            get { lock (serverOutput) return serverOutput.ToString(); }
        }

        public string Log
        {
            // TMPDIR points at tmp, so the wizard's log lands here; reading before it exists
            // throws.
            get { return File.ReadAllText(Path.Combine(Dir, "tmp", "IXVEVO_EncryptionWrapper.log")); }
        }

        public string Shortcut
        {
            get
            {
                string file = Path.Combine(Dir, "home", "Desktop", "Configure Encryption.url");
                return File.Exists(file) ? File.ReadAllText(file) : null;
            }
        }

        /// <summary>Sets a property of each instance of a class of this run's stand-in PC.</summary>
        public void SetWmi(string wmiClass, string property, string value)
        {
            string file = Path.Combine(Dir, "wmi", wmiClass + ".txt");
            // (?m) lets ^ and $ match at every line, so each instance's line is replaced: every
            // "Compressed=..." line becomes "Compressed=True", and a file without the property
            // stays unchanged.
            File.WriteAllText(file, Regex.Replace(File.ReadAllText(file), "(?m)^" + property + "=.*$", property + "=" + value));
        }

        /// <summary>Writes a string value into this run's HKEY_LOCAL_MACHINE, as Mono keeps it.</summary>
        public void SetRegistry(string key, string name, string value)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(RegistryFile(key)));
            // Overwrites the key's whole values.xml, so earlier values of that key are lost.
            new XElement("values", new XElement("value", new XAttribute("name", name), new XAttribute("type", "string"), value)).Save(RegistryFile(key));
        }

        public string GetRegistry(string key, string name)
        {
            if (!File.Exists(RegistryFile(key)))
            {
                return null;
            }
            // A value element without a name attribute casts to null and never matches.
            foreach (XElement value in XDocument.Load(RegistryFile(key)).Root.Elements("value"))
            {
                if ((string)value.Attribute("name") == name)
                {
                    return value.Value;
                }
            }
            return null;
        }

        private string RegistryFile(string key)
        {
            // Mono keeps each key as a folder, lower-cased with '/' between parts: SOFTWARE\A\B
            // becomes reg/LocalMachine/software/a/b/values.xml.
            return Path.Combine(Dir, "reg", "LocalMachine", key.ToLowerInvariant().Replace('\\', '/'), "values.xml");
        }

        /// <summary>Starts a fresh stand-in server, seeded with these lines.</summary>
        public void StartServer(params string[] seed)
        {
            File.WriteAllLines(Path.Combine(Dir, "seed.txt"), seed);
            // The server runs in Dir, so the relative seed.txt resolves to the file written above.
            server = Launch("mono", "\"" + Path.Combine(Root, "stubs", "McAfeeService", "bin", Configuration, "net48", "McAfeeService.exe") + "\" --seed seed.txt", serverOutput);
            Begin(server);
            // When called before Start the wizard is null, so only the 30-second limit ends this
            // wait.
            WaitUntil(() => ServerOutput.Contains("listening"), "the stand-in server");
        }

        /// <summary>
        /// Starts the wizard as root or, with administrator false, as nobody. With prepare (or as
        /// nobody) it runs from a copy of the program folder that prepare may change.
        /// </summary>
        public void Start(bool domainUser = true, Action<string> prepare = null, bool administrator = true)
        {
            string programDir = ProgramDir;
            // The copy lets prepare change files without touching the built program folder.
            if (prepare != null || !administrator)
            {
                programDir = Path.Combine(Dir, "program");
                // cp -r into a folder that does not exist yet makes it a copy of the program
                // folder under that name.
                Run("cp", "-r \"" + ProgramDir + "\" \"" + programDir + "\"");
                if (prepare != null)
                {
                    prepare(programDir);
                }
            }
            string start = "\"" + Path.Combine(programDir, "Wrapper.exe") + "\"";
            if (!administrator)
            {
                // setpriv drops to uid and gid 65534 with no extra groups before starting mono.
                start = "--reuid=65534 --regid=65534 --clear-groups mono " + start;
            }
            wrapper = Launch(administrator ? "mono" : "setpriv", start, output);
            if (!administrator)
            {
                // Runs after Launch, which copies the Xauthority file into Dir, so the
                // unprivileged user can reach that copy as well as the program, registry and temp
                // folders.
                Run("chmod", "-R a+rwX \"" + Dir + "\"");
            }
            // The variable inherited from the test process is removed so that only domainUser
            // decides whether the wizard sees a domain.
            wrapper.StartInfo.EnvironmentVariables.Remove("USERDNSDOMAIN");
            if (domainUser)
            {
                wrapper.StartInfo.EnvironmentVariables["USERDNSDOMAIN"] = "IXVEVO.NET";
            }
            Begin(wrapper);
        }

        /// <summary>
        /// Waits for the window (or label) of this text, then focuses it and sends the keys: key
        /// names for xdotool, or "t:" and text to type.
        /// </summary>
        public void Answer(string title, params string[] keys)
        {
            string id = null;
            // The lambda stores the first window id of xdotool's output; an empty string means no
            // window matched yet.
            Func<bool> found = () => (id = Run("xdotool", "search --name \"^" + title + "$\"").Split('\n')[0].Trim()).Length > 0;
            try
            {
                WaitUntil(found, "the window \"" + title + "\"");
            }
            catch (TimeoutException) when (!answered && Output.Contains("Native Crash Reporting"))
            {
                // Mono's WinForms now and then crashes as the worker thread opens its first window;
                // nothing has been answered yet, so the wizard is started once more.
                answered = true;
                // The restart reuses the crashed process's StartInfo, so arguments and environment
                // stay the same.
                lock (output)
                {
                    output.Clear();
                }
                wrapper = Launch(wrapper.StartInfo.FileName, wrapper.StartInfo.Arguments, output, wrapper.StartInfo);
                Begin(wrapper);
                WaitUntil(found, "the window \"" + title + "\"");
            }
            answered = true;
            // No keys: the caller only needs the text to be there.
            if (keys.Length == 0)
            {
                return;
            }
            Thread.Sleep(300);
            // --sync waits until focus has moved, so the keys go to this window.
            Run("xdotool", "windowfocus --sync " + id);
            foreach (string key in keys)
            {
                if (key.StartsWith("t:"))
                {
                    // '@' is shift+2, sent as a key of its own.
                    string[] parts = key.Substring(2).Split('@');
                    for (int i = 0; i < parts.Length; i++)
                    {
                        Run("xdotool", "type --delay 30 \"" + parts[i] + "\"");
                        if (i + 1 < parts.Length)
                        {
                            Key("shift+2");
                        }
                    }
                }
                else
                {
                    Key(key);
                }
                Thread.Sleep(200);
            }
        }

        /// <summary>
        /// Mono loses the shift of a key pressed at once after it, so shift is held a moment first.
        /// </summary>
        private static void Key(string key)
        {
            if (key.StartsWith("shift+"))
            {
                // For "shift+Tab", shift goes down, Tab is pressed after 50 ms, then shift comes
                // up.
                Run("xdotool", "keydown shift");
                Thread.Sleep(50);
                Run("xdotool", "key " + key.Substring(6));
                Run("xdotool", "keyup shift");
            }
            else
            {
                Run("xdotool", "key " + key);
            }
        }

        public int WaitForExit()
        {
            // Waits at most 60 seconds; the TimeoutException carries the wizard's output so far.
            if (!wrapper.WaitForExit(60000))
            {
                throw new TimeoutException("The wizard did not exit. Output: " + Output);
            }
            // The untimed wait also waits for the asynchronous output handlers to finish, so
            // Output is complete once this returns.
            wrapper.WaitForExit();
            return wrapper.ExitCode;
        }

        public void Dispose()
        {
            // Either process may be null if never started; exited ones are left alone.
            foreach (Process process in new[] { wrapper, server })
            {
                if (process != null && !process.HasExited)
                {
                    process.Kill();
                    process.WaitForExit();
                }
            }
            // Deleted only after the processes are stopped.
            Directory.Delete(Dir, true);
        }

        private Process Launch(string file, string arguments, StringBuilder sink, ProcessStartInfo again = null)
        {
            Process process = new Process();
            // On a restart the earlier StartInfo is reused and the settings below are written
            // again; UseShellExecute false is needed for redirection and environment variables.
            process.StartInfo = again ?? new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Dir };
            var env = process.StartInfo.EnvironmentVariables;
            env["HOME"] = Path.Combine(Dir, "home");
            env["TMPDIR"] = Path.Combine(Dir, "tmp");
            env["MONO_REGISTRY_PATH"] = Path.Combine(Dir, "reg");
            env["MONO_IOMAP"] = "all";
            env["WMI_DATA"] = Path.Combine(Dir, "wmi");
            // Programs started by bare name are found in the stubs folder before the rest of PATH.
            env["PATH"] = Path.Combine(Root, "stubs") + ":" + env["PATH"];
            string xauthority = Environment.GetEnvironmentVariable("XAUTHORITY");
            if (xauthority != null)
            {
                // A copy that nobody may read too.
                File.Copy(xauthority, Path.Combine(Dir, "Xauthority"), true);
                env["XAUTHORITY"] = Path.Combine(Dir, "Xauthority");
            }
            // e.Data is null when a stream ends, which appends one empty line.
            DataReceivedEventHandler append = (s, e) => { lock (sink) sink.AppendLine(e.Data); };
            process.OutputDataReceived += append;
            process.ErrorDataReceived += append;
            return process;
        }

        private static void Begin(Process process)
        {
            process.Start();
            // Reading can only begin once the process has started.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        private void WaitUntil(Func<bool> done, string what)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!done())
            {
                // Gives up after 30 seconds or as soon as the wizard has exited, whichever comes
                // first.
                if (clock.Elapsed > TimeSpan.FromSeconds(30) || (wrapper != null && wrapper.HasExited))
                {
                    // WaitForExit(0) checks without waiting; for an exited wizard the message
                    // includes its exit code.
                    string exited = wrapper != null && wrapper.WaitForExit(0) ? ": the wizard exited with " + WaitForExit() : "";
                    throw new TimeoutException("No " + what + exited + ". Output: " + Output + "Server: " + ServerOutput);
                }
                Thread.Sleep(200);
            }
        }

        private static string Run(string file, string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                // Standard output is read to the end before waiting, so a full pipe cannot block
                // the child; stderr is not redirected and the exit code is ignored.
                string text = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return text;
            }
        }
    }
}
