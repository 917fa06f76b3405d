/*
 * Checks the program as a running process and its stored data location. The first test starts the
 * built executable under Mono with its per-user data folder pointed at a temporary folder. It
 * pings the remoting object until it answers, then confirms the old data folder was moved. The
 * second test saves the location twice, reads it back, and removes it again.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using pelriNex;
using Xunit;

namespace WelmeTec.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Starts the built program as the README does and pings its IPC object.
        /// </summary>
        [Fact]
        public void StartedProgramAnswersPingOverIpc()
        {
            // CodeBase is a file URI, so LocalPath gives the file path, which is quoted in case it
            // contains spaces.
            var start = new ProcessStartInfo("mono", "\"" + new Uri(typeof(FormWelmeTec).Assembly.CodeBase).LocalPath + "\"") { UseShellExecute = false };
            // Lets Mono accept the backslash paths that Program builds.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            // An old data folder, with a folder inside, is moved to the data location.
            string local = Path.Combine(Path.GetTempPath(), "welmetec-start-" + Guid.NewGuid().ToString("N"));
            string moved = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Assemble", "WelmeTec", "models");
            Directory.CreateDirectory(Path.Combine(local, "WelmeTec", "models"));
            File.WriteAllText(Path.Combine(local, "WelmeTec", "models", "a.set"), "{}");
            // On Mono the per-user application data folder follows XDG_DATA_HOME, so the program
            // finds local\WelmeTec as its old per-user folder.
            start.EnvironmentVariables["XDG_DATA_HOME"] = local;
            // A client channel lets the proxy below reach ipc addresses; the proxy itself connects
            // only when a call is made.
            ChannelServices.RegisterChannel(new IpcClientChannel(), false);
            var bridge = (IRalritraTakeoffIPCInterface)Activator.GetObject(typeof(IRalritraTakeoffIPCInterface),
                $"ipc://WelmeTecPort:{Process.GetCurrentProcess().SessionId}/WelmeTec.rem");
            using (var program = Process.Start(start))
            {
                try
                {
                    // Retries every half second, up to 60 times, while the program is running;
                    // after that, or once the program has exited, the exception ends the test.
                    for (int tries = 0; ; tries++)
                    {
                        try
                        {
                            bridge.Ping("hi");
                            break;
                        }
                        catch (Exception) when (tries < 60 && !program.HasExited)
                        {
                            Thread.Sleep(500);
                        }
                    }
                }
                finally
                {
                    // Stops the program whether or not the ping was answered.
                    if (!program.HasExited)
                    {
                        program.Kill();
                    }
                    program.WaitForExit();
                }
            }
            // Main moves the data before registering its channel, so an answered ping means the
            // move has already happened.
            Assert.True(File.Exists(Path.Combine(moved, "a.set")));
            Assert.False(Directory.Exists(Path.Combine(local, "WelmeTec")));
            Directory.Delete(moved, true);
            Directory.Delete(local, true);
        }

        /// <summary>
        /// A saved location replaces the one saved before; without one, the default is given.
        /// </summary>
        [Fact]
        public void DataLocationIsSavedElseDefault()
        {
            string folder = Path.Combine(Path.GetTempPath(), "welmetec-data");
            try
            {
                Program.SaveParametersLocation(folder + "1");
                // The second save overwrites the key written by the first.
                Program.SaveParametersLocation(folder + "2");
                Assert.Equal(folder + "2", Program.ReadParametersLocation());
            }
            finally
            {
                var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                // Removes the key so the assertion below, and later runs, see no saved location.
                config.AppSettings.Settings.Remove("DataLocation");
                config.Save(ConfigurationSaveMode.Full);
            }
            Assert.Equal(Program.DefaultDataLocation, Program.ReadParametersLocation());
        }
    }
}
