/*
 * Drives the built wizard end to end through WizardRun and checks what each run leaves behind: its
 * exit code, the server's call log, registry values, the desktop shortcut and the log file. Most
 * tests start a run, sometimes after editing its WMI data, registry or program copy, then answer
 * each window by title in the order the wizard shows it and wait for the exit. LocalUserInstall
 * does one local-user install that xUnit shares across the LocalUserInstallTests facts, which only
 * read from it. Install is the domain-user helper: it seeds a server, plays "title|key|key" steps,
 * checks the exit code and, after a finishing last step, the finish state.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Wrapper.Tests
{
    /// <summary>
    /// A local user's install, run once for the jobs that it goes through.
    /// </summary>
    public sealed class LocalUserInstall : IDisposable
    {
        /// <summary>
        /// The run and its folder stay alive until xUnit disposes the fixture, so every fact can
        /// read the log, registry and files after the install.
        /// </summary>
        internal readonly WizardRun Run = new WizardRun();
        public readonly int ExitCode;

        /// <summary>
        /// xUnit builds this once, before the first fact of LocalUserInstallTests. Each Answer
        /// waits up to 30 seconds for its title, so the calls must follow the order in which the
        /// wizard shows its windows.
        /// </summary>
        public LocalUserInstall()
        {
            // With domainUser false the wizard's environment has no USERDNSDOMAIN.
            Run.Start(domainUser: false);
            Run.Answer(JobTests.Wizard);
            // With no keys, Answer only waits for this text to appear and presses nothing.
            Run.Answer("Check for supported BIOS...");
            Run.Answer(JobTests.Portal, "Return");
            // Throws a TimeoutException if the wizard still runs after 60 seconds, which fails
            // every fact of the class.
            ExitCode = Run.WaitForExit();
        }

        public void Dispose()
        {
            // Kills the wizard if it still runs and deletes the run's folder.
            Run.Dispose();
        }
    }

    public class LocalUserInstallTests : IClassFixture<LocalUserInstall>
    {
        private readonly LocalUserInstall install;

        public LocalUserInstallTests(LocalUserInstall install)
        {
            this.install = install;
        }

        [Fact]
        public void StartShowsTheWizardAndItsStatusAndExitsWithItsCode()
        {
            // The fixture waited for the wizard window and for its "Check for supported BIOS..." status.
            Assert.Equal(0, install.ExitCode);
        }

        [Fact]
        public void ClientSetupRunsAndRestorePointsAreCleared()
        {
            // Registry values live under the run's own folder, so this DisplayName can only come
            // from the client setup that ran during this install.
            Assert.Equal("McAfee Endpoint Encryption for PCs", install.Run.GetRegistry(JobTests.Client, "DisplayName"));
            // The run's Win32_ShadowCopy.txt starts as a copy of the stubs file; after the install
            // no record with an ID line may remain.
            Assert.DoesNotContain("ID=", File.ReadAllText(Path.Combine(install.Run.Dir, "wmi", "Win32_ShadowCopy.txt")));
            Assert.Contains("Finished installing the McAfee client.", install.Run.Log);
        }

        [Fact]
        public void LocalUserFinishesThroughThePortal()
        {
            JobTests.AssertFinish(install.Run, JobTests.Portal);
        }

        [Fact]
        public void EveryStepIsLoggedWithItsTime()
        {
            // TrimEnd drops the final newline, so the split yields no empty last element that
            // would fail the timestamp pattern; first and last lines are trimmed again in case
            // they carry a carriage return.
            string[] lines = install.Run.Log.TrimEnd().Split('\n');
            // Each line must start with a "yyyy-MM-dd HH:mm:ss " stamp, so a message spread over
            // several lines fails this fact.
            Assert.All(lines, line => Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d ", line));
            Assert.EndsWith("<--- Starting the IXVEVO Encryption Wrapper --->", lines.First().Trim());
            Assert.Contains(lines, line => line.EndsWith("Checking for a supported BIOS"));
            Assert.EndsWith("<--- Exiting the IXVEVO Encryption Wrapper --->", lines.Last().Trim());
        }
    }

    public class JobTests
    {
        /// <summary>
        /// Window titles: Answer matches them whole, anchored with ^ and $, through xdotool's name
        /// search.
        /// </summary>
        internal const string Wizard = "Please wait while the PC Encryption software is installed on your PC";
        internal const string Portal = "Finish on the web portal";
        /// <summary>
        /// The Uninstall key that hp_eepc.exe writes; its DisplayName shows whether the client
        /// setup ran.
        /// </summary>
        internal const string Client = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{McAfee-Endpoint-Encryption-Client}";
        private const string Finish = "PC Encryption installed";
        /// <summary>
        /// These titles end in '|' so that appending keys forms a complete "title|key" step for
        /// Install.
        /// </summary>
        private const string Prompt = "Your encryption account|";
        private const string Demo = "Logon demonstration|";
        private const string SetPassword = "Set your encryption password|";
        /// <summary>
        /// A seed line for an existing account; MachineRegistration's demonstration types its
        /// password, oldsecret1.
        /// </summary>
        private const string User = "user " + WizardRun.Mail + " oldsecret1 EUS_Users_78";
        private const string Demonstrated = "Demonstration complete|Return";

        /// <summary>
        /// Starts the wizard as a domain user, with a stand-in server seeded with seed's lines
        /// (';' between them) unless seed is null, answers the steps ("title|key|key") and checks
        /// the exit code. "{m}" stands for this machine's name.
        /// </summary>
        private static WizardRun Install(string seed, int code, string[] steps)
        {
            // Until the return below this method owns the run; afterwards the caller must dispose
            // it.
            WizardRun run = new WizardRun();
            try
            {
                // A null seed starts no server at all, while an empty seed starts one with a
                // single empty line.
                if (seed != null)
                {
                    // For example User + ";machine {m} ..." becomes two lines: the account and a
                    // machine record carrying this PC's name.
                    run.StartServer(seed.Replace("{m}", WizardRun.Machine).Split(';'));
                }
                run.Start();
                foreach (string step in steps)
                {
                    // Only '|' splits, so "t:secret123" stays one key; "Wrong
                    // password|Tab|Tab|space" answers the window "Wrong password" with Tab, Tab
                    // and space.
                    string[] parts = step.Split('|');
                    run.Answer(parts[0], parts.Skip(1).ToArray());
                }
                // Exit codes are 8-bit under Unix: 1100 reads as 76.
                Assert.Equal(code & 0xFF, run.WaitForExit());
                // Only a last step on the portal or finish window gets the finish checks; a run
                // that ends by escaping the account prompt skips them.
                string last = steps.Last().Split('|')[0];
                if (last == Portal || last == Finish)
                {
                    AssertFinish(run, last);
                }
                return run;
            }
            catch
            {
                // Stops the processes and deletes the folder before the failure is rethrown
                // unchanged.
                run.Dispose();
                throw;
            }
        }

        /// <summary>
        /// What each finish leaves: the portal's shortcut and UseWebPortal True, or neither.
        /// </summary>
        internal static void AssertFinish(WizardRun run, string finish)
        {
            // Any finish other than Finish, Portal included, counts as the portal one.
            bool portal = finish != Finish;
            Assert.Equal(portal, run.Shortcut != null);
            if (portal)
            {
                Assert.Contains("URL=http://localhost/EncryptionSupport/EncryptionStepByStep.htm", run.Shortcut);
            }
            // bool.ToString gives "True" or "False", so the plain finish must store "False"; a
            // missing value reads as null and fails.
            Assert.Equal(portal.ToString(), run.GetRegistry(@"SOFTWARE\MellaDor\EEPC", "UseWebPortal"));
            Assert.Equal(portal.ToString(), run.GetRegistry(@"SOFTWARE\MellaDor\ClientInventory\SmartClient", "UseWebPortal"));
            // The client must be registered whichever way the install finishes.
            Assert.NotNull(run.GetRegistry(Client, "DisplayName"));
        }

        /// <summary>
        /// Each row changes one WMI property so that one pre-install check fails; its window is
        /// escaped and the code, below 256, is compared unmasked.
        /// </summary>
        [Theory]
        [InlineData("Win32_OperatingSystem", "Version", "5.2.3790", "Windows XP 64-bit not supported", 101)]
        [InlineData("Win32_LogicalDisk", "Compressed", "True", "Drive C: is compressed", 102)]
        [InlineData("Win32_BIOS", "Manufacturer", "Dell Inc.", "BIOS not supported", 103)]
        [InlineData("MSStorageDriver_FailurePredictStatus", "PredictFailure", "True", "Hard drive at risk", 105)]
        public void PreInstallChecksStopWithTheirCode(string wmiClass, string property, string value, string window, int code)
        {
            using (WizardRun run = new WizardRun())
            {
                // SetWmi must run before Start, and it only rewrites lines already present in the
                // copied file.
                run.SetWmi(wmiClass, property, value);
                run.Start();
                run.Answer(window, "Escape");
                Assert.Equal(code, run.WaitForExit());
                // Only the SMART window's Cancel opens the SmartFailure page.
                Assert.Equal(code == 105, run.Output.Contains("iexplore.exe: http://localhost/EncryptionSupport/SmartFailure.htm"));
                // No DisplayName means the wizard stopped before running the client setup.
                Assert.Null(run.GetRegistry(Client, "DisplayName"));
            }
        }

        /// <summary>
        /// Another product's DisplayName brings a window and code 104; the client's own name, in
        /// the second row, brings no window and exit code 0.
        /// </summary>
        [Theory]
        [InlineData("PGP Desktop 10.2", "Other disk encryption found", 104)]
        [InlineData("McAfee Endpoint Encryption for PCs", null, 0)]
        public void InstalledDiskEncryptionStopsTheInstall(string product, string window, int code)
        {
            using (WizardRun run = new WizardRun())
            {
                // SetRegistry rewrites the key's whole values.xml, so DisplayName is this key's
                // only value.
                run.SetRegistry(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Product", "DisplayName", product);
                run.Start();
                if (window != null)
                {
                    run.Answer(window, "Return");
                }
                Assert.Equal(code, run.WaitForExit());
                // No UseWebPortal value shows that neither row reached a finish.
                Assert.Null(run.GetRegistry(@"SOFTWARE\MellaDor\EEPC", "UseWebPortal"));
            }
        }

        [Fact]
        public void NotAdministratorStops()
        {
            using (WizardRun run = new WizardRun())
            {
                // Runs as uid 65534 from a copied program folder; the test expects a stop with 100
                // after one window.
                run.Start(administrator: false);
                run.Answer("Administrator rights required", "Return");
                Assert.Equal(100, run.WaitForExit());
            }
        }

        [Fact]
        public void NoCompanyNetworkInstallsAndSendsToThePortal()
        {
            using (WizardRun run = new WizardRun())
            {
                // Every DNSDomain line gets a domain other than the company's, so the network
                // check fails and the install goes on to the portal finish.
                run.SetWmi("Win32_NetworkAdapterConfiguration", "DNSDomain", "home.example");
                // An empty HealthCheck.exe in the program copy gives the Run value checked below a
                // file to name.
                run.Start(prepare: dir => File.WriteAllText(Path.Combine(dir, "HealthCheck.exe"), ""));
                run.Answer("No connection to IXVEVO's network", "Return");
                Assert.Equal(0, run.WaitForExit());
                AssertFinish(run, Portal);
                Assert.EndsWith("HealthCheck.exe\"", run.GetRegistry(@"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Run", "eepc_healthcheck"));
            }
        }

        /// <summary>
        /// Rows: a created account with the prompt escaped (110); a password the server refuses,
        /// ending on the portal (0); Escape at the password window (107); no server at all, ending
        /// on the portal (0).
        /// </summary>
        [Theory]
        [InlineData("", 110, "CreateUser(" + WizardRun.Mail + ", secret123, EUS_Users_78) = Success", SetPassword + "t:secret123|Tab|t:secret123|Return", Prompt + "Escape")]
        [InlineData("", 0, "CreateUser(" + WizardRun.Mail + ", short, EUS_Users_78) = The password is too small", SetPassword + "t:short|Tab|t:short|Return", Portal + "|Return")]
        [InlineData("", 107, "IsUserExist(" + WizardRun.Mail + ") = False", SetPassword + "Escape")]
        [InlineData(null, 0, null, Portal + "|Return")]
        public void NewDomainUserGetsAnAccountOrThePortal(string seed, int code, string call, params string[] steps)
        {
            using (WizardRun run = Install(seed, code, steps))
            {
                // With no call expected, Contains("") holds for any output, so the server-less row
                // checks nothing here.
                Assert.Contains(call ?? "", run.ServerOutput);
                if (code == 107)
                {
                    // Escaping the password window must leave no CreateUser call in the server's
                    // log.
                    Assert.DoesNotContain("CreateUser", run.ServerOutput);
                }
            }
        }

        [Theory]
        [InlineData(110, "ChangePassword(" + WizardRun.Mail + ", 12345, newsecret1) = Success", SetPassword + "t:newsecret1|Tab|t:newsecret1|Return", Prompt + "Escape")]
        [InlineData(106, "ChangePassword(" + WizardRun.Mail + ", 12345, short) = The password is too small", SetPassword + "t:short|Tab|t:short|Return")]
        public void DefaultPasswordIsReplaced(int code, string call, params string[] steps)
        {
            // The seeded account's password is 12345.
            using (WizardRun run = Install("user " + WizardRun.Mail + " 12345", code, steps))
            {
                // Each row expects the wizard first to try replacing 12345 with itself and get the
                // server's too-small reply, before it asks for a new password.
                Assert.Contains("ChangePassword(" + WizardRun.Mail + ", 12345, 12345) = The password is too small", run.ServerOutput);
                Assert.Contains(call, run.ServerOutput);
            }
        }

        [Fact]
        public void PasswordDemonstration()
        {
            // 1100 is compared as 1100 & 0xFF, which is 76.
            using (WizardRun run = Install(User, 1100, new[]
            {
                Prompt + "Return", Demo + "Escape",
                Prompt + "Return", Demo + "t:someone@ixvevo.net|Tab|t:oldsecret1|Return",
                "Wrong user name|Return", Demo + "t:" + WizardRun.Mail + "|Tab|t:badpass1|Return",
                "Wrong password|Tab|Tab|space", "Wrong password|shift+Tab|shift+Tab|t:newsecret2|Tab|space", "Wrong password|Tab|Tab|space",
                Demo + "t:newsecret2|Return", "Demonstration complete|Escape",
            }))
            {
                // The wrong password goes as the old one with 12345 as the new; then the password
                // is reset and newsecret2 replaces 12345.
                Assert.Contains("ChangePassword(" + WizardRun.Mail + ", badpass1, 12345) = The password is incorrect", run.ServerOutput);
                Assert.Contains("ResetPassword() = Success", run.ServerOutput);
                Assert.Contains("ChangePassword(" + WizardRun.Mail + ", 12345, newsecret2) = Success", run.ServerOutput);
                // The last try sends newsecret2 against 12345 and gets too-small, which the
                // demonstration takes as a correct password.
                Assert.Contains("ChangePassword(" + WizardRun.Mail + ", newsecret2, 12345) = The password is too small", run.ServerOutput);
                // Escaping the completed demonstration ends the run before any machine call.
                Assert.DoesNotContain("Machine", run.ServerOutput);
            }
        }

        /// <summary>
        /// Rows: no machine record, registered and moved (0); owned by another user (108); active
        /// under this user, escaped (109) or reprovisioned (0); no owner, "-" in the record, giving
        /// null and the portal (0).
        /// </summary>
        [Theory]
        [InlineData("", 0, "SetMachineConfigToGroup({m}, EUS_Machines_78, true) = Success", Finish + "|Return")]
        [InlineData(";machine {m} EUS_Deployment other@ixvevo.net inactive", 108, "GetMachineOwner({m}) = other@ixvevo.net", "PC owned by another user|Return")]
        [InlineData(";machine {m} EUS_Machines_78 " + WizardRun.Mail + " active", 109, "MachineIsCurrentlyActive({m}) = True", "PC name already active|Escape", "PC name must be unique|Return")]
        [InlineData(";machine {m} EUS_Machines_78 " + WizardRun.Mail + " active", 0, "ReprovisionMachine({m}) = Success", "PC name already active|Return", "Installation will continue|Return", Finish + "|Return")]
        [InlineData(";machine {m} EUS_Deployment - inactive", 0, "GetMachineOwner({m}) = null", Portal + "|Return")]
        public void MachineRegistration(string machine, int code, string call, params string[] steps)
        {
            // A successful demonstration with the seeded password leads every row into machine
            // registration.
            string[] demonstration = { Prompt + "Return", Demo + "t:" + WizardRun.Mail + "|Tab|t:oldsecret1|Return", Demonstrated };
            // machine starts with ';', so a non-empty one becomes a second seed line and an empty
            // one adds nothing.
            using (WizardRun run = Install(User + machine, code, demonstration.Concat(steps).ToArray()))
            {
                Assert.Contains(call.Replace("{m}", WizardRun.Machine), run.ServerOutput);
                // MoveMachine is expected only in the row with no machine record.
                Assert.Equal(code == 0 && machine == "", run.ServerOutput.Contains("MoveMachine(" + WizardRun.Machine + ", EUS_Machines_78) = Success"));
            }
        }

        [Fact]
        public void MissingClientSetupStops()
        {
            using (WizardRun run = new WizardRun())
            {
                // A local user's run with hp_eepc.exe deleted from the program copy must exit with
                // 112 without any window to answer.
                run.Start(domainUser: false, prepare: dir => File.Delete(Path.Combine(dir, "hp_eepc.exe")));
                Assert.Equal(112, run.WaitForExit());
                Assert.Contains("was not found in the local path", run.Log);
            }
        }

        [Fact]
        public void UnexpectedFailureIsLoggedInDebug()
        {
            using (WizardRun run = new WizardRun())
            {
                run.Start(prepare: dir =>
                {
                    string config = Path.Combine(dir, "Wrapper.exe.config");
                    // Renames the MaxRetryTimes key away and turns Debug on; the run is then
                    // expected to exit with 111 and log the unknown-exception message.
                    File.WriteAllText(config, File.ReadAllText(config).Replace("key=\"MaxRetryTimes\"", "key=\"Unused\"").Replace("key=\"Debug\" value=\"false\"", "key=\"Debug\" value=\"true\""));
                });
                Assert.Equal(111, run.WaitForExit());
                Assert.Contains("Unknown exception, the Message is:", run.Log);
            }
        }
    }
}
