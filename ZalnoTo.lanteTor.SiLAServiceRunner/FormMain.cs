/*
 * Hosts device services as WCF HTTP services from a Windows Forms window. The constructor sets up
 * logging: a fresh log file in a Logs folder next to the executable, plus an event log when no
 * user session can show dialogs. It then takes one of two paths. In demo mode it registers a fixed
 * set of simulated service types and starts one of them. Otherwise it registers a single service
 * type, optionally reads a configuration file named on the command line, and starts that service.
 * CreateService builds each service by reflection, wraps it in a ServiceHost with a basic HTTP
 * binding and records the opened host in _hostList, which CloseAll later closes and empties.
 * Device command, state and log events are marshalled onto the form's thread to update labels and
 * the live log list, and all error reporting goes through ShowMessageBox, which throws in demo
 * mode instead of showing a dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using ZalnoTo.lanteTor.SiLAServiceRunner.Properties;
using Application = System.Windows.Forms.Application;
using ButtonState = System.Windows.Forms.ButtonState;
using CheckBox = System.Windows.Forms.CheckBox;
using Color = System.Drawing.Color;
using ComboBox = System.Windows.Forms.ComboBox;
using Padding = System.Windows.Forms.Padding;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using SystemColors = System.Drawing.SystemColors;
using TabControl = System.Windows.Forms.TabControl;
using TextBox = System.Windows.Forms.TextBox;
using ToolTip = System.Windows.Forms.ToolTip;

namespace ZalnoTo.lanteTor.SiLAServiceRunner
{
    public partial class FormMain : Form
    {
        #region Constants

        /// <summary>
        /// Name of the log file that the constructor recreates in the GetLogFilePath folder and
        /// that SelectLogFile preselects; without its extension it also names the event log created
        /// when there is no interactive session.
        /// </summary>
        internal const string LogFileName = @"SiLADevices.log";

        #endregion Constants

        #region ReadOnly variables
        /// <summary>
        /// Set once in the constructor from the parent process name. It decides which startup path
        /// runs and makes ShowMessageBox throw instead of showing a dialog.
        /// </summary>
        private readonly bool _isDemoMode;

        /// <summary>
        /// Created only when the process runs without an interactive user session, so it stays null
        /// whenever message boxes can be shown.
        /// </summary>
        private readonly EventLog _appLog;

        /// <summary>
        /// Maps a type key to the service class and its ordered endpoint contracts. The list is
        /// sorted by key, so Keys[0] is the alphabetically first type, and the single-device code
        /// (OnCreate, SetConfig, the Reset log entry) treats Keys[0] as the service type.
        /// </summary>
        private readonly SortedList<string, AvailableServiceType>
            _availableServiceTypeList = new SortedList<string, AvailableServiceType>();

        /// <summary>
        /// Holds only hosts that opened successfully; CloseAll closes each one and then clears the
        /// list.
        /// </summary>
        private readonly List<ServiceHost> _hostList = new List<ServiceHost>();
        /// <summary>
        /// Lines shown in the logging tab. SetText adds to it only while the On button is checked;
        /// Clear empties it without touching the log file.
        /// </summary>
        private readonly List<string> _logList = new List<string>();
        #endregion ReadOnly variables
        #region Fields

        /// <summary>
        /// When true, the next OnChkEnableAllChanged call is swallowed, so setting chkEnableAll
        /// from code does not write back into every row. Starting at true also swallows the first
        /// CheckedChanged event.
        /// </summary>
        private bool _skipUpdateEnabledColumn = true;
        /// <summary>
        /// Passed with _parallelCommands to the service constructor by OnCreate and written into
        /// the log on a Reset command; these start at 0 and 1.
        /// </summary>
        private int _commandQueueLength;

        private int _parallelCommands = 1;
        /// <summary>
        /// Current configuration: replaced by ReadConfigFile or StartInDemoMode, rebuilt from the
        /// grid by GetConfig, serialized by OnSaveConfiguration and read by SetConfig to fill the
        /// base address box.
        /// </summary>
        private List<ConfigurationItem> _configurationItemList = new List<ConfigurationItem>();

        #endregion Fields

        #region Construction

        /// <summary>
        /// Order matters here: _isDemoMode must be set before ShowMessageBox is first used, because
        /// it decides whether errors throw. The log file must also be writable before services
        /// start, so the write test and the EQLog hookup come before either startup path.
        /// </summary>
        public FormMain(string[] args)
        {
            InitializeComponent();

            // retrieve turbo timeout from application settings
            SiLADevice.ThreadAbortTimeout = Settings.Default.ThreadAbortTimeout;

            // check whether application is started from lanteTor in demo mode
            Process parentProcess = ParentProcessUtilities.GetParentProcess();
            // Demo mode is chosen only when the parent process name matches this exact string; any
            // other launcher, including a shell, gives normal mode.
            _isDemoMode = parentProcess.ProcessName == "lanteTor";

            // create log for cannot display messages box
            if (!Environment.UserInteractive)
            {
                // The event source is keyed by the assembly's full name, and a new source is
                // registered under a log named after LogFileName without its extension.
                string source = Assembly.GetExecutingAssembly().FullName;
                
                // create event log source when needed
                if (!EventLog.SourceExists(source))
                    EventLog.CreateEventSource(source, Path.GetFileNameWithoutExtension(LogFileName));

                _appLog = new EventLog {Source = source};
            }

            // create and initialize logfile
            string logFilePath = Path.Combine(GetLogFilePath(), LogFileName);
            // EQLog is pointed at the same path that the start line is written to below.
            EQLog.Initialize(logFilePath);

            try
            {
                // WriteAllLines creates or truncates the file, so each start begins a fresh log
                // holding only this start line. A failure here stops the program before any
                // service is created.
                File.WriteAllLines(logFilePath, new List<string> { "ZalnoTo.SiLAServiceRunner version " + Application.ProductVersion + " started" });
            }
            catch (Exception ex)
            {
                ShowMessageBox(string.Format("ERROR: Unable to write to the log file '{0}':\n{1}", logFilePath, ex.Message), "ZalnoTo.SiLAServiceRunner");
                // Exits with code 1. In demo mode ShowMessageBox throws first, so the exception
                // leaves the constructor instead of reaching Exit.
                Environment.Exit(1);
            }

            // attach to logging event
            EQLog.LogEvent += OnLogEvent;

            // Demo mode keeps the services grid tab and the load and save buttons; normal mode
            // removes them and works only through the single-device group.
            if (_isDemoMode)
            {
                // always via designtimebased list of services
                StartInDemoMode();
            }
            else
            {
                // setting DoubleBuffered for datagridview to avoid flickering
                Type dgvtype = dataGridViewOverview.GetType();
                // DoubleBuffered is protected on Control, so it is set through reflection with the
                // NonPublic flag. Demo mode skips this step.
                PropertyInfo pi = dgvtype.GetProperty("DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic);
                pi.SetValue(dataGridViewOverview, true, null);

                // get types of available services
                GetAvailableServiceTypes();
                // After these removals the toolbar offers only Create, Dispose and About, and only
                // the single-device group and the logging tab remain visible.
                toolStripTopMain.Items.Remove(toolStripButtonLoadConfig);
                toolStripTopMain.Items.Remove(toolStripButtonSave);
                tabControlMain.TabPages.Remove(tabPageOverview);
                // In normal mode Keys[0] is the only registered type, so the group title names it.
                grpSingleDevice.Text = _availableServiceTypeList.Keys[0] + @" Device";

                // if a commandline argument is specified, try to open the configuration xml file
                bool okay = false;
                // The first command-line argument, if any, is taken as a configuration file path;
                // further arguments are ignored.
                if (args.Length > 0)
                    okay = ReadConfigFile(args[0]);

                // start automatically only if file read succeeded
                if (okay)
                {
                    // SetConfig copies the matching URI into edtBaseAddress, which OnCreate then
                    // reads, so these two calls must stay in this order.
                    SetConfig();
                    OnCreate(this, new EventArgs());
                }
            }
        }
        #endregion

        #region EventHandlers

        /// <summary>
        /// Callback for the Load event in the Load configuration menu item context.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A EventArgs that contains the event data.</param>
        private void OnLoadConfiguration(object sender, EventArgs e)
        {
            //close all running services
            OnDispose(this, new EventArgs());

            // Running services were closed above. Loading only fills edtBaseAddress and the
            // caption; the new configuration does not start until Create is pressed.
            openFileDialogConfig.InitialDirectory = Environment.CurrentDirectory;
            openFileDialogConfig.FileName = String.Empty;
            if (openFileDialogConfig.ShowDialog() == DialogResult.OK)
                if (ReadConfigFile(openFileDialogConfig.FileName))
                    SetConfig();
        }

        /// <summary>
        /// Callback for the Click event in the Save configuration menu item context.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A EventArgs that contains the event data.</param>
        private void OnSaveConfiguration(object sender, EventArgs e)
        {
            // Uses the same List<ConfigurationItem> shape that ReadConfigFile deserializes, so a
            // saved file can be loaded back.
            var serializer = new XmlSerializer(typeof(List<ConfigurationItem>));

            // Get the name of the file to save.
            saveFileDialogConfig.InitialDirectory = Environment.CurrentDirectory;
            if (saveFileDialogConfig.ShowDialog() != DialogResult.OK)
                return;

            string fileName = saveFileDialogConfig.FileName;

            // If a name is specified, create a FileStream on the file.
            if (fileName != "")
            {
                // The FileStream will write to the disk.
                if (!GetConfig())
                {
                    // GetConfig has already rebuilt _configurationItemList from the grid. On a
                    // non-numeric count it stops partway, and nothing is written to disk.
                    ShowMessageBox("Invalid value(s) entered. The configuration will not be saved.");
                    return;
                }
                Stream saveStream = null;
                try
                {
                    // FileMode.Create overwrites an existing file, and FileShare.None keeps other
                    // access out until the finally block closes the stream.
                    saveStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None);
                    serializer.Serialize(saveStream, _configurationItemList);
                }
                catch (Exception ex)
                {
                    ShowMessageBox("Unable to write to file \"" + fileName + "\": " + ex.Message);
                }
                finally
                {
                    if (saveStream != null)
                        saveStream.Close();
                }
            }
        }

        private void OnCreate(object sender, EventArgs e)
        {
            // Creates a service only for the first registered type, at the URI typed in
            // edtBaseAddress, with the queue length and parallel-command fields. CreateService
            // reports most failures itself and returns null for them.
            SiLADevice device = CreateService(_availableServiceTypeList.Keys[0], edtBaseAddress.Text,
                _commandQueueLength, _parallelCommands);
            lblState.Text = device != null ? @"RUNNING" : @"FAILED";
        }

        private void OnDispose(object sender, EventArgs e)
        {
            // Pending commands are dropped and every host is closed before the forced collection
            // below.
            CloseAll();

            // the WCF subsystem does not immediately release the bound base address
            GC.Collect();
            // WaitForPendingFinalizers blocks until the finalizers queued by the collection have
            // run, so their cleanup is finished before a following Create reuses the same address.
            GC.WaitForPendingFinalizers();
        }

        private void OnAbout(object sender, EventArgs e)
        {
            // get the SiLA interface version via reflection before starting a service
            Type siLAServiceType = typeof(SiLAServiceBase);
            // A temporary base service with queue length 0 and one parallel command is built only
            // to read the interface version from its device identification; it is never hosted.
            ConstructorInfo con = siLAServiceType.GetConstructor(new[] { typeof(int), typeof(int) });
            if (con == null)
            {
                throw new ApplicationException("Unable to get constructor of the base service ");
            }

            // Arguments follow the (int, int) constructor order used by CreateService: queue
            // length first, then parallel commands.
            var baseService = (SiLAServiceBase)con.Invoke(new object[] { 0, 1 });
            string siLaInterface = baseService.GetDevice.DeviceIdentification.SiLAInterfaceVersion;

            var versions = new List<KeyValuePair<string, Version>>
                {
                    new KeyValuePair<string, Version>("Base",
                                                              Assembly.GetAssembly(typeof (SiLAServiceBase)).
                                                                  GetName().Version)
                };

            // Adds one entry per registered type, in sorted key order, after the Base entry. Each
            // version comes from the assembly that defines that service class.
            versions.AddRange(_availableServiceTypeList.Select(service =>
                                                                                new KeyValuePair<string, Version>(
                                                                                    service.Key,
                                                                                    service.Value.ServiceType.Assembly.
                                                                                        GetName().Version)));

            var about = new AboutBox { SiLAInterfaceVersion = siLaInterface, ServicesVersions = versions };
            about.ShowDialog();
        }

        private void OnMenuItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Commits any cell edit in progress into the grid when a toolbar button is clicked, so
            // values read from the grid include it.
            dataGridViewOverview.EndEdit();
        }

        private void OnClearLogging(object sender, EventArgs e)
        {
            // Clears only the in-memory list and the text box; the log file on disk keeps its
            // lines.
            _logList.Clear();
            richTextBoxLogging.Lines = _logList.ToArray();
        }

        private void OnOpenLogFile(object sender, EventArgs e)
        {
            string activeLogFile = SelectLogFile();
            // An empty result means the dialog was cancelled. Otherwise Process.Start opens the
            // file with the application associated with its extension.
            if (!string.IsNullOrEmpty(activeLogFile))
                Process.Start(activeLogFile);
        }

        private void OnSendLogFile(object sender, EventArgs e)
        {
            var sendMail = new FormSendMail();
            sendMail.ShowDialog();
        }

        #region Helpers

        internal static string GetLogFilePath()
        {
            // The ?? guard covers GetDirectoryName returning null for a root path; in that case
            // the result is the relative path "Logs".
            return Path.Combine(Path.GetDirectoryName(Application.ExecutablePath) ?? string.Empty, @"Logs");
        }

        internal static string SelectLogFile()
        {
            // The default log name is preselected only if that file exists in the Logs folder. The
            // first filter matches any .log name that contains SiLADevices.
            OpenFileDialog dlg = new OpenFileDialog
                {
                    Filter = @"SiLA Devices Logfiles|*SiLADevices*.log|All types (*.*)|*.*",
                    InitialDirectory = GetLogFilePath(),
                    Title = @"Select SiLA Device Logfile",
                    FileName = (File.Exists(Path.Combine(GetLogFilePath(), LogFileName)) ? LogFileName : string.Empty)
                };
            DialogResult result = dlg.ShowDialog();
            // Returns an empty string on cancel, which callers test with IsNullOrEmpty.
            return (result == DialogResult.OK) ? dlg.FileName : string.Empty;
        }

        #endregion Helpers
        #endregion Eventhandlers

        #region Methods

        /// <summary>
        /// Starts in demo mode.
        /// This is mainly to be shown, when started from lanteTor
        /// </summary>
        private void StartInDemoMode()
        {
            // fill _availableServiceTypeList and GUI explicitly
            _availableServiceTypeList.Add("EQDispenser", new AvailableServiceType(typeof(SiLAServiceDispenser),
                                                                                  new SortedList<string, Type>
                                                                                      {
                                                                                              {"",
                                                                                              typeof(
                                                                                                  ISiLAServiceDispenser
                                                                                                  )}
                                                                                      }));

            // Each demo type gets a single endpoint under the empty key, so CreateService binds
            // its contract directly at the base URI. Keys must be unique: a second Add with the
            // same key would throw.
            _availableServiceTypeList.Add("EQGeneric", new AvailableServiceType(typeof(SiLAServiceGeneric),
                                                                             new SortedList<string, Type>
                                                                                 {
                                                                                         {"",
                                                                                         typeof(ISiLAServiceGeneric
                                                                                         )}
                                                                                 }));

            _availableServiceTypeList.Add("EQIncubator", new AvailableServiceType(typeof(SiLAServiceIncubator),
                                                                               new SortedList<string, Type>
                                                                                   {
                                                                                           {"",
                                                                                           typeof(ISiLAServiceIncubator
                                                                                           )}
                                                                                   }));

            _availableServiceTypeList.Add("EQPipettor", new AvailableServiceType(typeof(SiLAServicePipettor),
                                                                              new SortedList<string, Type>
                                                                                  {
                                                                                          {"",
                                                                                          typeof(
                                                                                              ISiLAServicePipettor)}
                                                                                  }));

            _availableServiceTypeList.Add("EQReader", new AvailableServiceType(typeof(SiLAServiceReader),
                                                                            new SortedList<string, Type>
                                                                                {
                                                                                    {"", typeof (ISiLAServiceReader)}
                                                                                }));

            _availableServiceTypeList.Add("EQRobot", new AvailableServiceType(typeof(SiLAServiceRobot),
                                                                           new SortedList<string, Type>
                                                                               {
                                                                                    {"", typeof(ISiLAServiceRobot)}                                                           }));

            _availableServiceTypeList.Add("DesktopStorage", new AvailableServiceType(typeof(SiLAServiceDesktopStorage),
                                                                                     new SortedList<string, Type>
                                                                                         {
                                                                                          {"",
                                                                                          typeof(
                                                                                              ISiLAServiceDesktopStorage
                                                                                              )}
                                                                                         }));

            // the grid's Type column offers the registered types
            ColumnType.Items.AddRange(_availableServiceTypeList.Keys.ToArray());

            // fill _configurationItemList
            _configurationItemList = new List<ConfigurationItem>
                                         {
                                                 new ConfigurationItem
                                                     {
                                                         // Nine entries share one port on distinct paths.
                                                         // Both incubators and both storages use the same
                                                         // type but need their own URIs, since a second host
                                                         // on an address already in use fails with
                                                         // AddressAlreadyInUseException. The pipettor allows
                                                         // two parallel commands; the others allow one.
                                                         ServiceType = @"EQDispenser",
                                                         ServiceUri = @"http://localhost:9999/SiLAServiceDispenser",
                                                         Enabled = true,
                                                         CommandQueueLength = 0,
                                                         ParallelCommands = 1
                                                     },
                                                 new ConfigurationItem
                                                     {
                                                         ServiceType = @"EQGeneric",
                                                         ServiceUri = @"http://localhost:9999/SiLAServiceGeneric",
                                                         Enabled = true,
                                                         CommandQueueLength = 0,
                                                         ParallelCommands = 1
                                                     },
                                                 new ConfigurationItem
                                                     {
                                                         ServiceType = @"EQIncubator",
                                                         ServiceUri = @"http://localhost:9999/SiLAServiceIncubator1",
                                                         Enabled = true,
                                                         CommandQueueLength = 0,
                                                         ParallelCommands = 1
                                                     },
                                                 new ConfigurationItem
                                                     {
                                                         ServiceType = @"EQIncubator",
                                                         ServiceUri = @"http://localhost:9999/SiLAServiceIncubator2",
                                                         Enabled = true,
                                                         CommandQueueLength = 0,
                                                         ParallelCommands = 1
                                                     },
                                                 new ConfigurationItem
                                                     {
                                                         ServiceType = @"EQPipettor",
                                                         ServiceUri = @"http://localhost:9999/SiLAServicePipettor",
                                                         Enabled = true,
                                                         CommandQueueLength = 0,
                                                         ParallelCommands = 2
                                                     },
                                                 new ConfigurationItem
                                                     {
                                                         ServiceType = @"EQReader",
                                                         ServiceUri = @"http://localhost:9999/SiLAServiceReader",
                                                         Enabled = true,
                                                         CommandQueueLength = 0,
                                                         ParallelCommands = 1
                                                     },
                                                 new ConfigurationItem
                                                     {
                                                         ServiceType = @"EQRobot",
                                                         ServiceUri = @"http://localhost:9999/SiLAServiceRobot",
                                                         Enabled = true,
                                                         CommandQueueLength = 0,
                                                         ParallelCommands = 1
                                                     },
                                                 new ConfigurationItem
                                                     {
                                                         ServiceType = @"DesktopStorage",
                                                         ServiceUri = @"http://localhost:9999/SiLAServiceDeskStrg1",
                                                         Enabled = true,
                                                         CommandQueueLength = 0,
                                                         ParallelCommands = 1
                                                     },
                                                 new ConfigurationItem
                                                     {
                                                         ServiceType = @"DesktopStorage",
                                                         ServiceUri = @"http://localhost:9999/SiLAServiceDeskStrg2",
                                                         Enabled = true,
                                                         CommandQueueLength = 0,
                                                         ParallelCommands = 1
                                                     }
                                         };

            // Keys sort alphabetically, so Keys[0] here is DesktopStorage. SetConfig therefore
            // puts the first storage URI into edtBaseAddress, and OnCreate starts only that one
            // service. Any error throws, because ShowMessageBox throws in demo mode.
            SetConfig();
            OnCreate(this, new EventArgs());
        }


        private void GetAvailableServiceTypes()
        {
            // Normal mode registers exactly one type, with one endpoint under the empty key; every
            // Keys[0] lookup in this mode resolves to this entry.
            _availableServiceTypeList.Add("BioShake",
                new AvailableServiceType(typeof(SiLAServiceRalreLio),new SortedList<string, Type>{ { "", typeof(ISiLAServiceRalreLio) } }));
         }

        /// <summary>
        /// Reads the config file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>true on sucessful read</returns>
        private bool ReadConfigFile(string fileName)
        {
            // Reads a list of ConfigurationItem elements; the same shape OnSaveConfiguration
            // writes.
            var serializer = new XmlSerializer(typeof(List<ConfigurationItem>));
            try
            {
                // FileShare.None locks the file against other access while reading. If opening or
                // Deserialize throws, the error is reported, false is returned, and
                // _configurationItemList keeps its previous contents because the assignment never
                // happens; the file is closed either way.
                using (Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    // Each unknown element or attribute raises one message, but deserialization
                    // continues with the remaining nodes.
                    serializer.UnknownNode += OnSerializerUnknownNode;
                    _configurationItemList = (List<ConfigurationItem>)serializer.Deserialize(stream);
                    stream.Close();
                }
            }
            catch (Exception ex)
            {
                ShowMessageBox("Can't load configuration. Details: \n" + ex.Message);
                return false;
            }

            // A file with no items is rejected. The list has already been replaced by the empty
            // result at this point, and SetConfig returns at once for an empty list.
            if (_configurationItemList.Count == 0)
            {
                ShowMessageBox(string.Format("No service configuration found in file \"{0}\". No service can be created.", fileName));
                return false;
            }

            // try to handle upgrade from an older file format when there is only one service present and no "ServiceType" is set
            if (_configurationItemList.Count == 1 && _configurationItemList[0].ServiceType == null)
                _configurationItemList[0].ServiceType = _availableServiceTypeList.Keys[0];
            
            // update window caption
            Text = string.Format("SiLA Service Runner ({0})", Path.GetFileNameWithoutExtension(fileName));
            // True only after a non-empty list was read; callers then run SetConfig.
            return true;
        }

        private void SetConfig()
        {
            // An empty list leaves edtBaseAddress unchanged.
            if (_configurationItemList.Count == 0) return;

            // update textboxes
            if (_configurationItemList.Any(i => i.ServiceType == _availableServiceTypeList.Keys[0]))
            {
                // Only the first item whose ServiceType equals Keys[0] is used; other items are
                // ignored. If none match, the text box keeps its old text. In demo mode the first
                // DesktopStorage entry wins.
                ConfigurationItem item = _configurationItemList.First(i => i.ServiceType == _availableServiceTypeList.Keys[0]);
                edtBaseAddress.Text = item.ServiceUri;
            }
        }

        /// <summary>
        /// Gets the configuration from the datagrid.
        /// </summary>
        /// <returns>bool</returns>
        private bool GetConfig()
        {
            // The list is cleared first, so a false result leaves it holding only the rows read
            // before the bad cell.
            _configurationItemList.Clear();
            foreach (DataGridViewRow row in dataGridViewOverview.Rows)
            {
                // skip "new row"
                if (row.IsNewRow)
                    break;

                var item = new ConfigurationItem();
                // An unset Enabled cell counts as disabled; a set cell must hold a bool for the
                // cast.
                if (row.Cells[@"ColumnEnabled"].Value == null)
                    item.Enabled = false;
                else
                    item.Enabled = (bool)row.Cells[@"ColumnEnabled"].Value;
                item.DeviceId = (string)row.Cells[@"ColumnDeviceId"].Value;
                // Null means GetNumericCellValue has already shown a message; returning false
                // aborts the whole read.
                int? intValue = GetNumericCellValue(row.Cells[@"ColumnCommandQueueLength"]);
                if (!intValue.HasValue)
                    return false;
                item.CommandQueueLength = intValue.Value;

                intValue = GetNumericCellValue(row.Cells[@"ColumnParallelCommands"]);
                if (!intValue.HasValue)
                    return false;
                item.ParallelCommands = intValue.Value;
                // Address, type and device ID are cast to string, so a cell holding null passes
                // through as null.
                item.ServiceUri = (string)row.Cells[@"ColumnBaseAddress"].Value;
                item.ServiceType = (string)row.Cells[@"ColumnType"].Value;

                _configurationItemList.Add(item);
            }
            return true;
        }

        private void CloseAll()
        {
            // Each host's singleton instance is cast back to the service so that its device can
            // empty its command list before the host is closed with a zero timeout.
            foreach (ServiceHost serviceHost in _hostList)
            {
                var service = (SiLAServiceBase)serviceHost.SingletonInstance;
                service.GetDevice.EmptyCommandList(true);
                serviceHost.Close(new TimeSpan(0));
            }

            // Resets the single-device labels to blank state and zero counts.
            lblState.Text = lblDeviceState.Text = string.Empty;
            lblActive.Text = lblProcessed.Text = @"0";
            if (_hostList.Count > 0)
                _hostList.Clear();
        }

        private void OnHostUnknownMessageReceived(object sender, UnknownMessageReceivedEventArgs e)
        {
            // Reports a message that matched no operation. The report lists each endpoint's name,
            // listen URI and address so the request can be compared against what the host offers.
            var serviceDesc = ((ServiceHost) sender).Description;

            var text = new StringBuilder();
            text.Append(string.Format("Service host \"{0}\" received an unknown message : \n\n{1}", serviceDesc.Name, e.Message));
            text.AppendLine("\n\nThe service host provides the following endpoints:\n");
            foreach (ServiceEndpoint serviceEndpoint in serviceDesc.Endpoints)
                text.AppendLine(string.Format(@"	{0} : URI = {1}, Addr= {2}",
                                 serviceEndpoint.Name, serviceEndpoint.ListenUri,
                                 serviceEndpoint.Address));

            ShowMessageBox(text.ToString(), Application.ProductName);
        }

        private int? GetNumericCellValue(DataGridViewCell cell)
        {
            // A value that is already an int is returned directly; anything else is parsed from
            // its text. For example, "5" and " -3" parse, while "5x" shows an error and gives
            // null. NumberStyles.Integer allows surrounding white space and a leading sign, and
            // the null provider means the current culture.
            if (cell.Value is int)
                return (int) cell.Value;

            int value;
            if (!int.TryParse(cell.Value.ToString(), NumberStyles.Integer, null, out value))
            {
                ShowMessageBox(string.Format(@"ERROR: The entered ""{0}"" is not a number !", cell.Value));
                return null;
            }
            return value;
        }

        /// <summary>
        /// Matches SetText's signature so that SetText can re-invoke itself on the thread that owns
        /// the text box.
        /// </summary>
        private delegate void SetTextCallback(List<string> text, bool add);

        private void SetText(List<string> text, bool add)
        {
            // InvokeRequired required compares the thread ID of the 
            // calling thread to the thread ID of the creating thread. 
            // If these threads are different, it returns true. 
            if (richTextBoxLogging.InvokeRequired)
            {
                var d = new SetTextCallback(SetText);
                // Invoke is synchronous: the calling thread waits until the UI thread has run
                // SetText with the same arguments.
                Invoke(d, new object[] { text, add });
            }
            else
            {
                // When add is false the list is replaced; when true, lines are appended. Lines are
                // kept only while On is checked, and the box is refreshed only when the logging
                // tab is showing. Otherwise OnTabControlSelectedIndexChanged shows the collected
                // lines once that tab is selected.
                if (!add)
                    _logList.Clear();
                if (toolStripButtonOn.Checked)
                    _logList.AddRange(text);
                if (ReferenceEquals(tabControlMain.SelectedTab, tabPageLogging) &&toolStripButtonOn.Checked)
                {
                    richTextBoxLogging.Lines = _logList.ToArray();
                    richTextBoxLogging.Focus();
                    // Placing the caret at the end after focusing scrolls the box to the newest
                    // line.
                    richTextBoxLogging.Select(richTextBoxLogging.TextLength, 0);
                }
            }
        }

        private void OnLogEvent(object sender, EQLog.LogEventArgs eva)
        {
            // Trailing newline characters are trimmed so that each message becomes one list entry
            // with no blank entry after it.
            SetText(new List<string>{eva.Message.TrimEnd('\n')}, true);
        }

        /// <summary>
        /// Handles the CheckedChanged event of the chkEnableAll control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnChkEnableAllChanged(object sender, EventArgs e)
        {
            // OnCellContentClicked sets this flag before changing chkEnableAll from code. The
            // event that change raises is swallowed here and the flag cleared, so row values are
            // not overwritten.
            if (_skipUpdateEnabledColumn)
            {
                _skipUpdateEnabledColumn = false;
                return;
            }
            var senderChk = (CheckBox)sender;
            bool check = senderChk.Checked;
            // Rows whose Enabled cell is null, such as the new row, are left unchanged.
            foreach (DataGridViewRow row in dataGridViewOverview.Rows)
                if (row.Cells[@"ColumnEnabled"].Value != null)
                    row.Cells[@"ColumnEnabled"].Value = check;
        }

        private void OnCellContentClicked(object sender, DataGridViewCellEventArgs e)
        {
            // Only clicks on the Enabled column matter; clicks in any other column return here.
            if (!dataGridViewOverview.Columns.Contains(@"ColumnEnabled"))
                return;

            if (!ReferenceEquals(dataGridViewOverview.Columns[e.ColumnIndex],
                                 dataGridViewOverview.Columns[@"ColumnEnabled"]))
                return;

            // write changed value back into datagridview
            dataGridViewOverview.EndEdit();

            //we have changed the value of DataGridRow, so lets update the checkbox
            _skipUpdateEnabledColumn = true;
            // The header box shows checked when at least one row is enabled, not only when all
            // are. For example, rows true and false give checked. The flag is reset afterwards in
            // case Checked did not change and no event ran.
            chkEnableAll.Checked = dataGridViewOverview.Rows.Cast<DataGridViewRow>().Any(row => row.Cells[@"ColumnEnabled"].Value!= null && (bool)row.Cells[@"ColumnEnabled"].Value);
            _skipUpdateEnabledColumn = false;
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the tabControl1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnTabControlSelectedIndexChanged(object sender, EventArgs e)
        {
            var senderTab = (TabControl)sender;
            // Shows log lines that were collected while another tab was selected.
            if (ReferenceEquals(senderTab.SelectedTab, tabPageLogging))
                richTextBoxLogging.Lines = _logList.ToArray();
        }

        private void OnDeviceStateChangedEvent(object sender, SiLADevice.SiLAStateChangedEventArgs args)
        {
            // The update runs on the form's thread whichever thread raises the event.
            Invoke(new MethodInvoker(() =>
                                         {
                                             lblDeviceState.Text = args.NewState.ToString();
                                         }));
        }

        private void OnSiLACommandEvent(object sender, SiLADevice.SiLACommandEventArgs args)
        {
            // The sender is the device whose command changed state; its ID and counters feed the
            // labels.
            var device = (SiLADevice)sender;
            string deviceId = device.DeviceId;

            switch (args.State)
            {
                case SiLADevice.CommandState.finished:
                case SiLADevice.CommandState.ignored:
                    // The processed count is captured now. The active count inside the later
                    // lambdas is read only when the UI thread runs them.
                    int processed = device.CurrentCounter.CommandsProcessed;
                    Invoke(new MethodInvoker(
                        () => lblProcessed.Text = processed.ToString(CultureInfo.InvariantCulture)));

                    Invoke(new MethodInvoker(() =>
                        lblActive.Text = device.CurrentCounter.CommandsProcessing.ToString(CultureInfo.InvariantCulture)));

                    // reset the highlight when all commands are done
                    if (device.CurrentCounter.CommandsProcessing == 0)
                        Invoke(new MethodInvoker(() => lblActive.BackColor = Color.Transparent));

                    // A Reset command shows the device ID and writes one log entry describing the
                    // setup. The type comes from Keys[0], the URI from edtBaseAddress and the
                    // counts from the form's fields, not from the device.
                    if (args.CommandName == @"Reset")
                    {
                        Invoke(new MethodInvoker(() => txtDeviceId.Text = deviceId));
                        var baseAddress = (string)Invoke(new Func<string>(() => edtBaseAddress.Text));
                        EQLog.Write(deviceId,
                            string.Format(@"assigned to service	'{0}'", baseAddress),
                            string.Format(@"type:	{0}", _availableServiceTypeList.Keys[0]),
                            string.Format(@"version:	{0}", _availableServiceTypeList[_availableServiceTypeList.Keys[0]].ServiceType.Assembly.GetName().Version),
                            string.Format(@"cmd queue length:	{0}", _commandQueueLength),
                            string.Format(@"parallel cmds:	{0}", _parallelCommands));
                    }
                    break;

                case SiLADevice.CommandState.processing:
                    Invoke(new MethodInvoker(() =>
                        lblActive.Text = device.CurrentCounter.CommandsProcessing.ToString(CultureInfo.InvariantCulture)));

                    // While at least one command is processing, the active label is green. The
                    // finished and ignored branch returns it to transparent once the count drops
                    // to 0.
                    if (device.CurrentCounter.CommandsProcessing > 0)
                        Invoke(new MethodInvoker(() => lblActive.BackColor = Color.LightGreen));
                    break;

                default:
                    // SiLADevice.CommandState.undefined or received: nothing to do
                    break;
            }
        }

        /// <summary>
        /// Linear search for the row whose Tag equals the device. Rows without a Tag are skipped,
        /// and the result is null when nothing matches.
        /// </summary>
        private DataGridViewRow GetRow(SiLADevice device)
        {
            DataGridViewRow rowfound = null;
            foreach (DataGridViewRow row in dataGridViewOverview.Rows)
            {
                if (row.Tag == null) continue;

                if (!row.Tag.Equals(device)) continue;

                rowfound = row;
                break;
            }
            return rowfound;
        }

        private SiLADevice CreateService(string serviceTypeAsString, string serviceUri, int commandQueueLength, int parallelCommands)
        {
            // Both checks report and return null before anything is built.
            if (string.IsNullOrEmpty(serviceTypeAsString))
            {
                ShowMessageBox("Service type not specified!");
                return null;
            }
            if (!_availableServiceTypeList.Keys.Contains(serviceTypeAsString))
            {
                ShowMessageBox(string.Format("Can't create service on URI '{0}' because the type '{1}' is not available.", serviceUri, serviceTypeAsString));
                return null;
            }

            SiLAServiceBase service = null;
            ServiceHost host;

            try
            {
                // Create the service instance
                Uri baseAddress = new Uri(serviceUri);
                Type type = _availableServiceTypeList[serviceTypeAsString].ServiceType;
                // Every service class needs a public (int, int) constructor, called with the queue
                // length and then the parallel-command count.
                ConstructorInfo con = type.GetConstructor(new[] { typeof(int), typeof(int) });
                if (con == null)
                {
                    throw new ApplicationException("Unable to get constructor of the service " + serviceTypeAsString);
                }
                service = (SiLAServiceBase)con.Invoke(new object[] { commandQueueLength, parallelCommands });
                // The handlers are attached before the host opens, so events from the first
                // request onward reach the labels.
                service.GetDevice.SiLACommandEvent += OnSiLACommandEvent;
                service.GetDevice.SiLAStateChangedEvent += OnDeviceStateChangedEvent;
                service.BaseUri = baseAddress;

                // Create the ServiceHost instance
                host = new ServiceHost(service, new[] { baseAddress });

                // Enable metadata publishing
                var smb = new ServiceMetadataBehavior { HttpGetEnabled = true };
                // Publishes metadata over HTTP GET at the base address. Hosting a ready instance
                // requires a single-instance service, which CloseAll relies on when it reads
                // SingletonInstance.
                host.Description.Behaviors.Add(smb);
                host.UnknownMessageReceived += OnHostUnknownMessageReceived;

                // get the SiLA interface version
                SiLADeviceIdentification identification;
                // The identification is read directly from the service, before opening, to pick
                // the binding namespace and WSDL style. A non-success code throws into the general
                // catch, which reports it and returns null.
                SiLAReturnValue retVal = service.GetDeviceIdentification(0, string.Empty, out identification);
                if (retVal.returnCode != ReturnCode.Success)
                {
                    throw new Exception("Error on GetDeviceIdentification: " + retVal.message);
                }

                // Add base service endpoint metadata exchange
                string binding = identification.SiLAInterfaceVersion == "1.3" ? "http://sila-standard.org" : "http://coop.sila";

                // Interface version 1.3 selects the first namespace and any other version the
                // second. 10*1024*1024 = 10,485,760 bytes caps the whole received message, and the
                // reader quota applies the same cap to any single string.
                var httpBinding = new BasicHttpBinding
                                      {
                                          Name = @"SiLA_Binding",
                                          Namespace = binding,
                                          TextEncoding = Encoding.UTF8,
                                          MaxReceivedMessageSize = 10*1024*1024    // limit total download to 10 MB

                                      };
                httpBinding.ReaderQuotas = new XmlDictionaryReaderQuotas {MaxStringContentLength = 10*1024*1024};
                // No transport or message security is used, opening may take up to ten minutes,
                // and local addresses bypass any configured proxy.
                httpBinding.Security.Mode = BasicHttpSecurityMode.None;
                httpBinding.OpenTimeout = new TimeSpan(0, 10, 0);
                httpBinding.BypassProxyOnLocal = true;

                // do not use "type.GetInterfaces" because the order is arbitrary
                foreach (KeyValuePair<String, Type> ep in _availableServiceTypeList[serviceTypeAsString].ServiceEndpointList)
                {
                    // An empty key binds the contract at the base URI itself. For example, base U
                    // with key "" gives U, and key "Ext" gives U/Ext.
                    string address = serviceUri;
                    if (ep.Key != string.Empty)
                        address = address + "/" + ep.Key;
                    var epAddress = new Uri(address);
                    host.AddServiceEndpoint(ep.Value, httpBinding, epAddress);
                }

                #region Emit Flat WSDL

                // The FlatWsdl app setting is parsed when present; an unparsable value leaves
                // false. Then any interface version other than 1.2 forces true. For example, 1.2
                // with the setting false gives false, while 1.3 gives true whatever the setting.
                bool flatWsdl = false;
                string appSetting = ConfigurationManager.AppSettings[@"FlatWsdl"];

                if (!string.IsNullOrEmpty(appSetting))
                    bool.TryParse(appSetting, out flatWsdl);

                // always flat wsdl for version 1.3
                if (identification.SiLAInterfaceVersion != "1.2")
                    flatWsdl = true;

                // Runs after all endpoints are added, so every endpoint gets the behavior.
                if (flatWsdl)
                    foreach (ServiceEndpoint se in host.Description.Endpoints)
                        se.Behaviors.Add(new FlatWsdl());

                #endregion Emit Flat WSDL

                // Open the service host
                host.Open();

                // Only hosts that opened are recorded, so CloseAll never handles a host that
                // failed to open.
                _hostList.Add(host);
            }
            catch (AddressAccessDeniedException)
            {
                // Without rights to listen on the HTTP address, the whole application exits after
                // the message, and no device is returned.
                ShowMessageBox("The current user must have the right to run an http service on the port used. Alternatively the SiLA Service Runner application can be started as Administrator", @"SiLAServiceRunner Error");
                Application.Exit();
                return null;
            }
            catch (AddressAlreadyInUseException)
            {
                // The address is held by another listener; no host is recorded and null is
                // returned.
                ShowMessageBox(string.Format("Another application has already registered the URI: '{0}'.", serviceUri), @"SiLAServiceRunner Error");
                return null;
            }
            catch (Exception ex)
            {
                // The full exception, including its stack trace, is shown along with the type and
                // URI.
                ShowMessageBox(string.Format("Can't create service with Type: {0}, Uri: {1}\n\nException: {2}", serviceTypeAsString, serviceUri, ex));
                return null;
            }
            // Callers receive the service's device, which OnCreate tests for null to show RUNNING
            // or FAILED.
            return service != null ? service.GetDevice : null;
        }

        /// <summary>
        /// Called if a node is not understood during deserialization.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="T:System.Xml.Serialization.XmlNodeEventArgs"/> containing the event data.</param>
        private void OnSerializerUnknownNode(object sender, XmlNodeEventArgs e)
        {
            // Shows the node name with its line and column in the file; deserialization then
            // continues.
            ShowMessageBox(string.Format("Unknown node: \"{0}\" on line {1} char {2}", e.Name, e.LineNumber, e.LinePosition), Application.ProductName);
        }

        /// <summary>
        /// Called when data parsing error occur.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="T:System.Windows.Forms.DataGridViewDataErrorEventArgs"/> containing the event data.</param> 
        private void OnDatagridDataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Because this handler is attached, the grid does not show its own error dialog; this
            // report of row and column index, edit context and exception text takes its place.
            var txtError = new StringBuilder("DataError:");
            txtError.Append("\nZeile: " + e.RowIndex);
            txtError.Append("\nSpalte: " + e.ColumnIndex);
            txtError.Append("\nContext: " + e.Context);
            txtError.Append("\nException: " + e.Exception.Message);

            ShowMessageBox(txtError.ToString());
        }

        // Adds the default values
        private void OnDataGridRowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            // Defaults go into the row before the added one, because adding the new row at index n
            // means row n-1 has just received data. For example, typing into row 0 adds row 1, and
            // row 0 then gets Enabled true, queue length 0 and parallel count 1 wherever its cells
            // are empty. Index 0 has no row before it.
            if (e.RowIndex <= 0)
                return;

            object val = dataGridViewOverview.Rows[e.RowIndex - 1].Cells[@"ColumnEnabled"].Value;
            if (val == null || String.IsNullOrEmpty(val.ToString()))
                dataGridViewOverview.Rows[e.RowIndex - 1].Cells[@"ColumnEnabled"].Value = true;

            val = dataGridViewOverview.Rows[e.RowIndex - 1].Cells[@"ColumnCommandQueueLength"].Value;
            if (val == null || String.IsNullOrEmpty(val.ToString()))
                dataGridViewOverview.Rows[e.RowIndex - 1].Cells[@"ColumnCommandQueueLength"].Value = 0;

            val = dataGridViewOverview.Rows[e.RowIndex - 1].Cells[@"ColumnParallelCommands"].Value;
            if (val == null || String.IsNullOrEmpty(val.ToString()))
                dataGridViewOverview.Rows[e.RowIndex - 1].Cells[@"ColumnParallelCommands"].Value = 1;
        }

        /// <summary>
        /// Handles the FormClosed event of the FormMain control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.FormClosedEventArgs"/> instance containing the event data.</param>
        private void FormMainFormClosed(object sender, FormClosedEventArgs e)
        {
            // Closes every host when the window closes, using the same cleanup as Dispose.
            CloseAll();
        }

        private void ShowMessageBox(string message)
        {
            // In demo mode every error becomes an exception for the caller. Otherwise it goes to a
            // dialog, or to the event log when no user session can show one.
            if (_isDemoMode)
                throw new Exception(message);
            
            if (Environment.UserInteractive)
                MessageBox.Show(message);
            else if (_appLog != null)
                _appLog.WriteEntry(message);
        }

        /// <summary>
        /// Same routing as the single-argument overload; the caption titles the dialog or prefixes
        /// the event log entry.
        /// </summary>
        private void ShowMessageBox(string message, string caption)
        {
            if (_isDemoMode)
                throw new Exception(message);
            
            if (Environment.UserInteractive)
                MessageBox.Show(message, caption);
            else if (_appLog != null)
                _appLog.WriteEntry(string.Format("{0}: {1}", caption, message));
        }

        #endregion Methods
    }
}
