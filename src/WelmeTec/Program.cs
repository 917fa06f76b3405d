/*
 * Starts the desktop program. It reads the data location from the executable's configuration and
 * moves older per-user and per-machine data folders into the shared data folder. It then builds
 * the main form, wires a controller and the login model to it, and serves a remoting object over a
 * per-session IPC channel while the form's message loop runs. The login and main models are static
 * fields created with the type, so everything that reaches them through Program sees the same
 * instances. A second copy in the same session fails when its channel claims the same port name,
 * and it stops with a message instead of opening a window.
 */
using WelmeTec.Controllers;
using Assemble.Public.Data.Projects;
using NLog;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Windows.Forms;


namespace WelmeTec
{
    static class Program
    {
        static Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Set in Main before the controller and login model are wired; it is null until then,
        /// including while the data folders are being moved.
        /// </summary>
        internal static FormWelmeTec _TheFormWelmeTec;
        internal static WelmeTec.Models.ILoginModel _TheLoginModel = new WelmeTec.Models.LoginModel();
        internal static WelmeTec.Models.IWelmeTecModel _TheWelmeTecModel = new WelmeTec.Models.WelmeTecModel();
        /// <summary>
        /// Filled by ReadParametersLocation; it stays empty until that runs.
        /// </summary>
        public static string DataLocation = "";
        private static String DataLocationString = "DataLocation";
        /// <summary>
        /// Computed on every read from the machine-wide application data folder and the process
        /// name with any extension removed; for a process named WelmeTec it ends in a folder named
        /// WelmeTec.
        /// </summary>
        public static string DefaultDataLocation => Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Assemble\" + System.IO.Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().ProcessName);
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            _logger.Debug("Starting " + AppDomain.CurrentDomain.FriendlyName);
            IpcChannel ipcChannel = null;
            try
            {
                // Runs before the form is built, so DataLocation is filled by the time the form
                // and controller exist.
                ReadParametersLocation();

                // Moves the older per-user folder named after the process into the default
                // location; the target is built the same way as DefaultDataLocation, not from a
                // saved DataLocation.
                MoveDirectoryAndContents(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) +
                                            @"\" + System.IO.Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().ProcessName),
                                            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                            @"\Assemble\" + System.IO.Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().ProcessName));
                // The older machine-wide folder is merged second, so when a file name exists in
                // both old folders, the per-user copy, moved first, is the one kept.
                MoveDirectoryAndContents(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                            @"\" + System.IO.Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().ProcessName),
                                            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                            @"\Assemble\" + System.IO.Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().ProcessName));


                // Visual styles and the text rendering default have to be set before the first
                // window exists, because WinForms throws from SetCompatibleTextRenderingDefault
                // once one has been created, so they come before new FormWelmeTec().
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                _logger.Debug("Starting new FormWelmeTec()");
                _TheFormWelmeTec=new FormWelmeTec();
                _logger.Debug("Completed new FormWelmeTec()");


                _logger.Debug("Starting new WelmeTecController()");
                // The form is passed for two parameters; Program keeps no reference to the
                // controller it builds.
                new WelmeTecController(_TheFormWelmeTec, _TheFormWelmeTec, _TheWelmeTecModel);
                _logger.Debug("Completed new WelmeTecController()");
                

                _logger.Debug("Starting _TheLoginModel.Attach(_TheFormWelmeTec)");
                _TheLoginModel.Attach(_TheFormWelmeTec);
                _logger.Debug("Completing _TheLoginModel.Attach(_TheFormWelmeTec)");



                int sessionId = Process.GetCurrentProcess().SessionId;
                //Register the eTakeoff channel
                _logger.Debug($"Process ID:{Process.GetCurrentProcess().Id} Session ID:{sessionId}");
                ipcChannel = new IpcChannel(string.Format("WelmeTecPort:{0}", sessionId));
                // A second instance in the session fails here; the form already exists, so the
                // error message can show its title.
                ChannelServices.RegisterChannel(ipcChannel, false);



                // Type.GetType with a name that has no assembly searches this assembly and
                // mscorlib; SingleCall builds a new object for every remote call, so the served
                // object holds nothing between calls.
                RemotingConfiguration.RegisterWellKnownServiceType(
                    Type.GetType("WelmeTec.RalritraTakeoffIPCInterface"),
                    "WelmeTec.rem",
                    WellKnownObjectMode.SingleCall);


                foreach (var channel in ChannelServices.RegisteredChannels)
                {
                    _logger.Debug(channel.ChannelName);
                }

                
                // Blocks until the main form closes; the finally block then releases the channel.
                Application.Run(_TheFormWelmeTec);
            }
            // Mono's IPC channel reports a port already in use as an InvalidOperationException
            // wrapped in a TargetInvocationException, not as a RemotingException.
            catch (Exception r) when (r is RemotingException || r.InnerException is InvalidOperationException)
            {
                // Shown for the port clash on either runtime; the program then ends without
                // running the form.
                MessageBox.Show("Only one instance of " + _TheFormWelmeTec.Text + " can be executed at one time.",
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                _logger.Error(r);
            }
            catch (Exception ex)
            {
                // Any other startup or runtime failure is only logged; Main then returns and the
                // process ends.
                _logger.Error(ex);
            }
            finally
            {

                // ipcChannel is still null if the failure came before the channel was created, so
                // only a created channel is unregistered.
                if (ipcChannel != null)
                { 
                    ChannelServices.UnregisterChannel(ipcChannel);
                }
            }
            _logger.Debug(string.Format("Ending {0}", AppDomain.CurrentDomain.ApplicationIdentity));
        }

        /// <summary>
        /// Merges fromDirName into toDirName and removes the source. Each top-level file is moved
        /// unless the target already has a file of that name; in that case the source copy is
        /// deleted and the target's copy kept. Each subfolder is then merged the same way into the
        /// matching target subfolder. Example: a source holding a.set and models\b.set, with the
        /// target already holding a.set, ends with the source a.set deleted, b.set moved to
        /// target\models, and both source folders removed.
        /// </summary>
        private static void MoveDirectoryAndContents(string fromDirName, string toDirName)
        {


            DirectoryInfo fromDir = new DirectoryInfo(fromDirName);

            // A missing source is the usual case once the data has been moved, and it leaves the
            // target untouched.
            if (!fromDir.Exists)
            {
                _logger.Debug("From directory " + fromDirName + " doesn't exist. Ending MoveDirectoryAndContents() operation.");
                return;

            }

            DirectoryInfo toDir = new DirectoryInfo(toDirName);

            if (!toDir.Exists)
            {
                // CreateDirectory also creates any missing parent folders of the target.
                Directory.CreateDirectory(toDirName);
            }

            foreach (var filePath in Directory.GetFiles(fromDirName, "*.*", SearchOption.TopDirectoryOnly).ToList())
            {
                var fileInfo = new FileInfo(filePath);
                var toFileInfo = new FileInfo(toDirName + @"\" + fileInfo.Name);
                if (!toFileInfo.Exists)
                {
                    _logger.Info("Moved " + fileInfo.Name + " to " + toDir.FullName);
                    fileInfo.MoveTo(toFileInfo.FullName);
                }
                else
                {
                    _logger.Info("Deleted file " + fileInfo.FullName);
                    fileInfo.Delete();
                }
            }
            foreach (var dirPath in Directory.GetDirectories(fromDirName))
            {
                // Recurses depth first, so every subfolder is emptied and deleted before its
                // parent.
                MoveDirectoryAndContents(dirPath, toDirName + @"\" + Path.GetFileName(dirPath));
            }
            // The non-recursive Delete relies on the loops above having emptied the folder.
            fromDir.Delete();
            _logger.Info("Deleted directory " + fromDir.FullName);
        }

        /// <summary>
        /// Opens the executable's own configuration file, not a per-user one, on every call, so a
        /// value written by SaveParametersLocation is seen on the next read; the result is also
        /// stored in DataLocation. A present key wins even when its value is empty; only a missing
        /// key gives DefaultDataLocation.
        /// </summary>
        public static string ReadParametersLocation()
        {
            var configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            if (configFile.AppSettings.Settings[DataLocationString] != null)
            {
                DataLocation = configFile.AppSettings.Settings[DataLocationString].Value;
            }
            else
            {
                DataLocation = DefaultDataLocation;
            }
            return DataLocation;
        }

        /// <summary>
        /// Adds the key on the first save and overwrites it afterwards, so only one DataLocation
        /// entry exists; Save writes the configuration file. DataLocation itself changes only on
        /// the next ReadParametersLocation.
        /// </summary>
        public static void SaveParametersLocation(string location)
        {
            var configFile =  ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            if (configFile.AppSettings.Settings[DataLocationString] == null)
            {
                configFile.AppSettings.Settings.Add(DataLocationString, location);
            }
            else
            {
                configFile.AppSettings.Settings[DataLocationString].Value = location;
            }
            configFile.Save();
        }
    }
}
