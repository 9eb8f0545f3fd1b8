/*
 * Tests run Mono's installutil as a child process against the built assembly and check its exit
 * code and visible effects. Each test first calls MakeFolder, which builds a temp folder holding a
 * script that touches a "ran" file, resets the StudyHyzw key under ClassesRoot and, if asked, sets
 * its Path value to the folder. Tests then check whether the script ran or the folder was removed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Xunit;
namespace InstallComponent.Tests
{
    // Runs the component through Mono's installutil, the host that raises AfterInstall and AfterUninstall.
    public class MyInstallerTests
    {
        private static int RunInstallUtil(string args)
        {
            // installutil.exe is looked for in the folder of the assembly that holds
            // System.Object.
            string host = Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location), "installutil.exe");
            // A non-empty args must end with a space, because it is joined to the assembly name
            // with no separator; "/u " gives "... /u InstallComponent.dll".
            ProcessStartInfo info = new ProcessStartInfo("mono", host + " " + args + "InstallComponent.dll");
            info.UseShellExecute = false;
            // The test output folder is used so that the bare assembly name resolves.
            info.WorkingDirectory = Path.GetDirectoryName(typeof(MyInstaller).Assembly.Location);
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        // Makes a folder with a script that stands in for the product's own: it leaves a mark beside itself.
        private static string MakeFolder(bool withKey)
        {
            // The trailing slash lets callers append names by concatenation, as in dir + "ran".
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) + "/";
            Directory.CreateDirectory(dir);
            File.WriteAllText(dir + "控件注册.bat", "#!/bin/sh\ntouch \"$(dirname \"$0\")/ran\"\n");
            // The script is made executable so that it can be started directly.
            Process.Start("chmod", "+x " + dir + "控件注册.bat").WaitForExit();
            // Passing false means no exception is thrown when the key is already absent.
            Registry.ClassesRoot.DeleteSubKeyTree("StudyHyzw", false);
            if (withKey)
            {
                // Mono writes the key to disk when it is closed, before installutil reads it.
                using (RegistryKey key = Registry.ClassesRoot.CreateSubKey("StudyHyzw"))
                {
                    key.SetValue("Path", dir);
                }
            }
            return dir;
        }

        private static bool ScriptRan(string dir)
        {
            // Polls up to 50 times at 100 ms, about five seconds, since the script may finish
            // after installutil exits.
            for (int i = 0; i < 50 && !File.Exists(dir + "ran"); i++)
            {
                Thread.Sleep(100);
            }
            return File.Exists(dir + "ran");
        }

        [Fact]
        public void InstallStartsTheScript()
        {
            string dir = MakeFolder(true);

            Assert.Equal(0, RunInstallUtil(""));
            Assert.True(ScriptRan(dir));
        }

        [Fact]
        public void UninstallDeletesTheFolder()
        {
            string dir = MakeFolder(true);
            // A nested file checks that deletion is recursive.
            Directory.CreateDirectory(dir + "sub");
            File.WriteAllText(dir + "sub/a.txt", "a");

            Assert.Equal(0, RunInstallUtil("/u "));
            Assert.False(Directory.Exists(dir));
        }

        [Fact]
        public void MissingKeyDoesNothing()
        {
            string dir = MakeFolder(false);

            Assert.Equal(0, RunInstallUtil(""));
            Assert.Equal(0, RunInstallUtil("/u "));
            // When the script never runs, this waits the full five seconds before returning false.
            Assert.False(ScriptRan(dir));
            Assert.True(Directory.Exists(dir));
        }
    }
}
