using System;
using System.ServiceProcess;
using System.Threading;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using Utility;
using NetworkDetectiveInspector;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;

namespace DiscoveryAgentUpdater
{
    class Program
    {
        /// <summary>
        /// Executable file name; -install joins it with applicationPath to form the quoted binary
        /// path it registers.
        /// </summary>
        static string applicationName = AppDomain.CurrentDomain.FriendlyName;
        /// <summary>
        /// Folder that holds the entry assembly; Work also builds its log location from it.
        /// </summary>
        public static string applicationPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        static string serviceDisplayName = "Discovery Agent Updater";
        /// <summary>
        /// Display name and service name are the same string; ServiceCheck, the control commands
        /// and SetServiceRecoveryOptions all look the service up by serviceName.
        /// </summary>
        static string serviceName = "Discovery Agent Updater";
        /// <summary>
        /// Filled from a -deviceid argument; when it is not empty, GetDeviceId returns it trimmed
        /// and upper-cased instead of reading main.cfg.
        /// </summary>
        public static string deviceIdOverride = "";

        /// <summary>
        /// Acts on one control switch per run, checked in this order: -v, -install, -remove or
        /// -uninstall, -start, -stop, -restart, -status. The first match ends the process with exit
        /// code 0, so when switches are combined only the first one runs. Without a control switch
        /// it runs as a service or as a console loop, depending on Environment.UserInteractive.
        /// </summary>
        static void Main(string[] args)
        {
            // set current directory
            Directory.SetCurrentDirectory(applicationPath);

            // get this process info
            string thisAppName = Process.GetCurrentProcess().ProcessName;

            // handle arguments, if any
            try
            {
                // delete error file
                if (File.Exists("serviceExceptionError.txt"))
                {
                    // Clears a report left by an earlier run, so the file only ever reflects the
                    // latest failure caught at the bottom of Main.
                    MyUtility.FileDelete("serviceExceptionError.txt");
                }

                // display version and exit
                if (args.Contains("-v"))
                {
                    Console.WriteLine(NetworkDetectiveInspector.Version.version);
                    Environment.Exit(0);
                }

                // handle service install/remove
                if (args.Contains("-install"))
                {
                    // install service, if not already installed
                    if (!ServiceCheck())
                    {
                        // The path is wrapped in quotes so a folder name with spaces is registered
                        // as one binary path. autoStart true gives the automatic start type, and
                        // startNow false leaves the service stopped until -start or the next boot.
                        ServiceInstaller.InstallService($"\"{applicationPath}\\{applicationName}\"", serviceName, serviceDisplayName, true, false);
                        // Recovery options are applied right after creation; Main applies them
                        // again each time the process runs as a service.
                        MyUtility.SetServiceRecoveryOptions(serviceName);
                        Console.WriteLine("Service installed successfully.");
                    }
                    else
                    {
                        Console.WriteLine("Service already installed.");
                    }
                    Environment.Exit(0);
                }
                else if (args.Contains("-remove") || args.Contains("-uninstall"))
                {
                    // uninstall, if found running
                    if (ServiceCheck())
                    {
                        // The stop is requested without waiting for the Stopped state;
                        // UnInstallService then deletes the registration.
                        ServiceController sc = new ServiceController(serviceName);
                        if (sc.Status == ServiceControllerStatus.Running)
                            sc.Stop();
                        ServiceInstaller.UnInstallService(serviceName);
                        Console.WriteLine("Service removed successfully.");
                    }
                    else
                    {
                        Console.WriteLine("Service already removed.");
                    }
                    Environment.Exit(0);
                }
                else if (args.Contains("-start"))
                {
                    if (!ServiceCheck())
                    {
                        Console.WriteLine("Service is not installed.");
                    } else
                    {
                        // Each control command waits up to 10000 ms for the target state. An empty
                        // result means success, and any other text is the exception message from
                        // ServiceUtility.
                        string res = ServiceUtility.ServiceStart(serviceName, 10000);
                        Console.WriteLine(res == "" ? "Service started." : res);
                    }

                    Environment.Exit(0);
                }
                else if (args.Contains("-stop"))
                {
                    if (!ServiceCheck())
                    {
                        Console.WriteLine("Service is not installed.");
                    }
                    else
                    {
                        string res = ServiceUtility.ServiceStop(serviceName, 10000);
                        Console.WriteLine(res == "" ? "Service stopped." : res);
                    }

                    Environment.Exit(0);
                }
                else if (args.Contains("-restart"))
                {
                    if (!ServiceCheck())
                    {
                        Console.WriteLine("Service is not installed.");
                    }
                    else
                    {
                        string res = ServiceUtility.ServiceRestart(serviceName, 10000);
                        Console.WriteLine(res == "" ? "Service restarted." : res);
                    }

                    Environment.Exit(0);
                }
                else if (args.Contains("-status"))
                {
                    if (!ServiceCheck())
                    {
                        Console.WriteLine("Service is not installed.");
                    }
                    else
                    {
                        // Prints the text from ServiceStatus: a state label, "unknown", or an
                        // empty line if the query threw.
                        string status = ServiceUtility.ServiceStatus(serviceName);
                        Console.WriteLine(status);
                    }

                    Environment.Exit(0);
                }

                // capture device id override if running manually
                deviceIdOverride = MyUtility.ArgGetString(args, "-deviceid", "");

                // start/stop service or start console version
                if (!Environment.UserInteractive)
                {
                    /*
                     If this is a service, run the service and return.
                    */
                    // set recovery options on service, in case it was installed via other mechanisms
                    MyUtility.SetServiceRecoveryOptions(serviceName);
                    // ServiceBase.Run blocks this thread until the service control manager stops
                    // the service; MyService runs the work loop on a thread of its own.
                    ServiceBase[] ServicesToRun = new ServiceBase[]
                    { new MyService() };
                    ServiceBase.Run(ServicesToRun);
                }
                else
                {
                    /*
                     If this is is run from the command line, run the work loop directly.
                    */
                    // start service as console
                    Work w = new Work();
                    // Runs the loop on the main thread; nothing in Program calls Stop in this
                    // mode, so the loop continues until the process is ended.
                    w.Start();
                }
            }
            catch (Exception ex)
            {
                // Any exception from argument handling or from the run itself is written in full
                // to serviceExceptionError.txt in applicationPath, replacing the old file, and
                // Main then returns normally.
                File.WriteAllText("serviceExceptionError.txt", ex.ToString());
            }
        }

        /// <summary>
        /// Scans the full list from the service control manager and returns true when a service
        /// whose name equals serviceName exactly (an ordinal, case-sensitive match) is registered.
        /// </summary>
        private static bool ServiceCheck()
        {
            // Service control manager
            ServiceController[] scServices;
            scServices = ServiceController.GetServices();

            foreach (ServiceController scTemp in scServices)
            {
                if (scTemp.ServiceName == serviceName)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Service wrapper around Work; the static fields keep the single Work instance and its thread
    /// between OnStart and OnStop.
    /// </summary>
    public class MyService : ServiceBase
    {
        private static Thread _startupThread;
        private static Work w;

        protected bool IsService { get; set; } = false;

        /// <summary>
        /// Creates a fresh Work and runs Start on a new thread, so OnStart returns to the service
        /// control manager at once while the loop keeps running.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            w = new Work();
            _startupThread = new Thread(w.Start);
            _startupThread.Start();
        }

        /// <summary>
        /// Only clears Work's running flag. The loop exits after it finishes its current pass,
        /// which can include minutes of download retries, and then closes the log. Exceptions, such
        /// as w being null when OnStart never ran, are swallowed.
        /// </summary>
        protected override void OnStop()
        {
            try
            {
                w.Stop();
            }
            catch { }
        }
    }


    /// <summary>
    /// Installs and deletes Windows services through advapi32 calls. Each handle from
    /// OpenSCManager, CreateService or OpenService counts as a failure when its value is zero.
    /// </summary>
    public class ServiceInstaller
    {
        #region constants and imports

        //constants for installing service
        const int SERVICE_AUTO_START = 0x00000002;
        /// <summary>
        /// Start types passed to CreateService: 2 starts the service at boot, 3 starts it only when
        /// asked.
        /// </summary>
        const int SERVICE_DEMAND_START = 0x00000003;

        #endregion constants and imports

        #region win api methods
        /// <summary>
        /// With null machine and database names, OpenSCManager opens the local machine's active
        /// services database using the access mask in the third argument.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("advapi32.dll")]
        private static extern IntPtr OpenSCManager(string lpMachineName, string lpSCDB, int scParameter);

        [System.Runtime.InteropServices.DllImport("Advapi32.dll")]
        private static extern IntPtr CreateService(IntPtr SC_HANDLE, string lpSvcName, string lpDisplayName, int dwDesiredAccess, int dwServiceType, int dwStartType, int dwErrorControl, string lpPathName, string lpLoadOrderGroup, int lpdwTagId, string lpDependencies, string lpServiceStartName, string lpPassword);

        [System.Runtime.InteropServices.DllImport("advapi32.dll")]
        private static extern void CloseServiceHandle(IntPtr SCHANDLE);

        [System.Runtime.InteropServices.DllImport("advapi32.dll")]
        private static extern int StartService(IntPtr SVHANDLE, int dwNumServiceArgs, string lpServiceArgVectors);

        //Opens existing service
        [System.Runtime.InteropServices.DllImport("advapi32.dll", SetLastError = true)]
        private static extern IntPtr OpenService(IntPtr SCHANDLE, string lpSvcName, int dwNumServiceArgs);

        //Deletes a service from the SCM database
        [System.Runtime.InteropServices.DllImport("advapi32.dll")]
        private static extern int DeleteService(IntPtr SVHANDLE);

        //Gets last error from the service purpose
        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        private static extern int GetLastError();

        //close a handle from the service purpose
        [System.Runtime.InteropServices.DllImport("Kernel32")]
        private static extern bool CloseHandle(IntPtr handle);
        #endregion win api methods

        /// <summary>
        /// To Install the service into Window services
        /// </summary>
        /// <param name="svcPath">Parth of the service to be installed</param>
        /// <param name="svcName">Name of the service to be installed</param>
        /// <param name="svcDispName">Display name of the service to be installed</param>
        /// <param name="autoStart">True for Auto start the service</param>
        /// <param name="startNow">True to start the service</param>
        /// <returns>
        /// Return true if the service is installed succesfully
        /// </returns>
        public static bool InstallService(string svcPath, string svcName, string svcDispName, bool autoStart, bool startNow)
        {
            // Access to create services on the manager, the own-process service type, and the
            // normal error-control level, as CreateService defines them.
            int SC_MANAGER_CREATE_SERVICE = 0x0002;
            int SERVICE_WIN32_OWN_PROCESS2 = 0x00000010;
            int SERVICE_ERROR_NORMAL = 0x00000001;

            //constants for loadordergroup and tagid 
            //not used here
            String loadOrderGroup = null;
            // Zero and null tell CreateService that no load order group, tag or dependencies are
            // used.
            int lpdwTagId = 0;
            //constant of dependencies
            //not used here
            String dependencies = null;

            // Components of the access mask requested for the new service's handle.
            int StandardRightsRequired = 0xF0000;
            int ServiceQueryConfig = 0x00001;
            int ServiceChangeConfig = 0x00002;
            int ServiceQueryStatus = 0x00004;
            int ServiceEnumerateDependents = 0x00008;
            int ServiceStart = 0x00010;
            int ServiceStop = 0x00020;
            int ServicePauseContinue = 0x00040;
            int ServiceInterrogate = 0x00080;
            int ServiceUserDefinedControl = 0x00100;

            // Combined mask: 0xF0000 | 0x1FF = 0xF01FF, which is every service-specific right from
            // 0x001 to 0x100 plus the standard required rights.
            int SecAllAccess = (StandardRightsRequired |
                ServiceQueryConfig |
                ServiceChangeConfig |
                ServiceQueryStatus |
                ServiceEnumerateDependents |
                ServiceStart |
                ServiceStop |
                ServicePauseContinue |
                ServiceInterrogate |
                ServiceUserDefinedControl);

            try
            {
                //if you want the service to start when system boot
                int StartType = SERVICE_AUTO_START;

                // autoStart false turns type 2 into type 3, so the service then starts only on
                // request.
                if (!autoStart)
                    StartType = SERVICE_DEMAND_START;


                IntPtr SCMHandle = OpenSCManager(null, null, SC_MANAGER_CREATE_SERVICE);
                if (SCMHandle.ToInt64() != 0)
                {
                    //install the service into SCM by calling CreateService
                    IntPtr SHandle = CreateService(SCMHandle, svcName, svcDispName, SecAllAccess, SERVICE_WIN32_OWN_PROCESS2,
                        StartType, SERVICE_ERROR_NORMAL, svcPath, loadOrderGroup, lpdwTagId, dependencies, null, null);

                    //if the installation succeed with handle greater than zero
                    if (SHandle.ToInt64() == 0)
                    {
                        // CreateService failed, for example because a service with that name
                        // already exists; the manager handle is closed and false is returned.
                        CloseServiceHandle(SCMHandle);
                        return false;
                    }
                    else
                    {
                        // startNow starts the service with no arguments; -install passes false, so
                        // that call never takes this branch.
                        if (startNow)
                        {
                            //attempt to start the service
                            int i = StartService(SHandle, 0, null);

                            //if the start failed
                            if (i == 0)
                            {
                                return false;
                            }
                            else
                            {
                                CloseServiceHandle(SCMHandle);
                                CloseServiceHandle(SHandle);
                                return true;
                            }
                        }
                        else
                        {
                            CloseServiceHandle(SCMHandle);
                            CloseServiceHandle(SHandle);
                            return true;
                        }
                    }
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Uninstall the service from the system.
        /// </summary>
        /// <param name="svcName">Name of the service that needs to be uninstalled</param>
        /// <returns>Returns true if the service is uninstalled sucessfully</returns>
        public static bool UnInstallService(string svcName)
        {
            // Needs only write access on the manager and DELETE (0x10000) on the service itself.
            int GENERIC_WRITE = 0x40000000;
            IntPtr sc_hndl = OpenSCManager(null, null, GENERIC_WRITE);

            if (sc_hndl.ToInt64() != 0)
            {
                int DELETE = 0x10000;

                IntPtr svc_hndl = OpenService(sc_hndl, svcName, DELETE);

                if (svc_hndl.ToInt64() != 0)
                {
                    // DeleteService returns non-zero on success; both handles are closed on either
                    // outcome before returning.
                    int i = DeleteService(svc_hndl);

                    if (i != 0)
                    {
                        CloseServiceHandle(sc_hndl);
                        CloseServiceHandle(svc_hndl);
                        return true;
                    }
                    else
                    {
                        CloseServiceHandle(sc_hndl);
                        CloseServiceHandle(svc_hndl);
                        return false;
                    }
                }
                else
                {
                    CloseServiceHandle(sc_hndl);
                    return false;
                }
            }
            else
                return false;
        }
    }

    /// <summary>
    /// Service control helpers built on ServiceController and the registry. The start, stop,
    /// restart and enable helpers return an empty string on success or the exception message, which
    /// callers print or log as it is.
    /// </summary>
    public static class ServiceUtility
    {
        /// <summary>
        /// Any exception from Start, or from WaitForStatus when Running is not reached within the
        /// timeout, becomes the returned message.
        /// </summary>
        public static string ServiceStart(string serviceName, int timeoutMilliseconds)
        {
            ServiceController service = new ServiceController(serviceName);
            try
            {
                TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);

                service.Start();
                service.WaitForStatus(ServiceControllerStatus.Running, timeout);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

            return "";
        }

        /// <summary>
        /// Same pattern as ServiceStart, waiting for Stopped instead of Running.
        /// </summary>
        public static string ServiceStop(string serviceName, int timeoutMilliseconds)
        {
            ServiceController service = new ServiceController(serviceName);
            try
            {
                TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);

                service.Stop();
                service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

            return "";
        }

        /// <summary>
        /// One timeout budget covers both the stop phase and the start phase.
        /// </summary>
        public static string ServiceRestart(string serviceName, int timeoutMilliseconds)
        {
            ServiceController service = new ServiceController(serviceName);
            try
            {
                // count the rest of the timeout
                int millisec1 = Environment.TickCount;
                TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);

                // a stopped service is only started
                if (service.Status != ServiceControllerStatus.Stopped)
                    service.Stop();
                // If the service was already stopped, this wait returns at once and the start
                // phase gets nearly the whole budget.
                service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);

                // count the rest of the timeout
                int millisec2 = Environment.TickCount;
                // The remaining budget is the total minus the time spent stopping: with 10000 ms
                // and a stop that took 3500 ms, Start waits up to 6500 ms.
                timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds - (millisec2 - millisec1));

                service.Start();
                service.WaitForStatus(ServiceControllerStatus.Running, timeout);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

            return "";
        }

        /// <summary>
        /// Maps the ServiceController state to a label with spaces. "unknown" remains when none of
        /// the seven listed states match, and any exception, such as querying a service that is not
        /// installed, yields an empty string.
        /// </summary>
        public static string ServiceStatus(string serviceName)
        {
            string status = "unknown";

            try
            {
                ServiceController s = new ServiceController(serviceName);
                if (s.Status.Equals(ServiceControllerStatus.ContinuePending)) status = "Continue Pending";
                else if (s.Status.Equals(ServiceControllerStatus.Paused)) status = "Paused";
                else if (s.Status.Equals(ServiceControllerStatus.PausePending)) status = "Pause Pending";
                else if (s.Status.Equals(ServiceControllerStatus.Running)) status = "Running";
                else if (s.Status.Equals(ServiceControllerStatus.StartPending)) status = "Start Pending";
                else if (s.Status.Equals(ServiceControllerStatus.Stopped)) status = "Stopped";
                else if (s.Status.Equals(ServiceControllerStatus.StopPending)) status = "Stop Pending";
            }
            catch
            {
                status = "";
            }

            return status;
        }

        /// <summary>
        /// Writes the service's Start value directly in the registry: 2 (automatic) when enabled, 4
        /// (disabled) otherwise. An empty return means the write succeeded; a key that cannot be
        /// opened or written comes back as the exception message.
        /// </summary>
        public static string EnableService(string serviceName, bool enabled)
        {
            string err = "";
            try
            {
                // Start values:
                //  Boot	    =  0
                //  System	    =  1
                //  Automatic   =  2
                //  Manual	    =  3
                //  Disabled    =  4

                int val = 2;
                if (!enabled)
                    val = 4;

                using RegistryKey k = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + serviceName, true);
                k.SetValue("Start", val);
            }
            catch (Exception ex)
            {
                err = ex.Message;
            }

            return err;
        }

        /// <summary>
        /// True only when the Start value reads exactly 4; a missing key, a non-integer value or
        /// any error gives false.
        /// </summary>
        public static bool ServiceIsDisabled(string serviceName)
        {
            try
            {
                using RegistryKey k = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + serviceName, true);
                if (k == null) return false;

                object o = k.GetValue("Start");
                // The cast throws for a missing or non-integer value, and the catch turns that
                // into false.
                int val = (int)o;

                // Start values:
                //  Boot	    =  0
                //  System	    =  1
                //  Automatic   =  2
                //  Manual	    =  3
                //  Disabled    =  4

                if (val == 4)
                    return true;
            }
            catch { }

            return false;
        }

    }

    /// <summary>
    /// Owns the polling loop and every update step; its fields hold the file names it watches and
    /// the failure counters that carry over between loop passes.
    /// </summary>
    class Work
    {
        /*
         Handles the work on both service and console modes.
        */

        volatile bool running = true;
        /// <summary>
        /// Opened in Start and closed when the loop ends; ConsoleAndLog and LoadProxySettings write
        /// to it inside their own try blocks.
        /// </summary>
        Log log;

        /// <summary>
        /// Bundle name used for the server download, for the copy taken from manual-update, and for
        /// the local file that is unpacked.
        /// </summary>
        string updateFile = "DiscoveryAgentUpdate.zip";
        /// <summary>
        /// Name of the checksum list on the server; it is saved locally as update.hmacsha512.
        /// </summary>
        string chksumFile = "DiscoveryAgentUpdate.hmacsha512";
        /// <summary>
        /// Request marker. CheckForUpdate acts only while it exists, and the loop deletes it after
        /// every pass; when its text contains USB, nothing is downloaded and a bundle already in
        /// the folder is used.
        /// </summary>
        string updateRequestedFile = "updating.txt";
        /// <summary>
        /// Default PowerShell path; Start replaces it with MyUtility.GetPowershellExe's result when
        /// this file is missing.
        /// </summary>
        string psExe = @"C:\Windows\System32\WindowsPowerShell\v1.0\powershell.exe";
        /// <summary>
        /// Marker written when slow checking turns on, and deleted when it turns off or when Start
        /// begins.
        /// </summary>
        string updateSlowCheckingFile = "slowchecking.txt";
        /// <summary>
        /// Restart request file; its text is the name of the service to restart.
        /// </summary>
        string restartNdaFile = "restartnda.txt";
        /// <summary>
        /// Set to the settings path only after proxy settings load with a valid port; when it is
        /// not empty, it is passed to da-update.ps1 as -ProxyFile.
        /// </summary>
        public string proxyFile = "";
        /// <summary>
        /// Counts consecutive CheckForUpdate failures; reaching consecutiveFailuresMax (10) turns
        /// on slowChecking.
        /// </summary>
        int consecutiveFailures = 0;
        int consecutiveFailuresMax = 10;
        bool slowChecking = false;

        /// <summary>
        /// Retries apply only to the bundle download, not to the checksum list.
        /// </summary>
        int maxRetries = 3;                             // maximum number of download retries
        /// <summary>
        /// Also the pause after every failed attempt, including the last, so three failures cost
        /// about three minutes.
        /// </summary>
        int timeBetweenChecksMs = 1000 * 60;         // # milliseconds between download retries

        /// <summary>
        /// Relative to the application folder, pointing into a sibling bin folder; GetDeviceId
        /// reads the device id from it.
        /// </summary>
        string mainCfg = @"..\bin\main.cfg";


        /// <summary>
        /// Clears the flag that Start reads at the top of each pass; it neither interrupts a
        /// running step nor waits for the loop to end.
        /// </summary>
        public void Stop()
        {
            try
            {
                // set run to false, so loop exits; the loop closes the log when it ends
                running = false;
            }
            catch { }
        }

        /// <summary>
        /// Sets process-wide TLS rules, prepares folders and the log, then polls until running is
        /// false, sleeping 2000 ms after each pass. The certificate callback returns true only when
        /// there are no policy errors, and it applies to every HTTPS request in the process.
        /// </summary>
        public void Start()
        {
            /*
             Code in here is executed from both modes of being run: as a service and as a console typed app.
            */

            // accept only valid SSL certificates
            ServicePointManager.ServerCertificateValidationCallback = ((sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None);

            // force TLSv1.2
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            // create dirs
            MyUtility.CreateDir("log", 2000);                     // create log dir
            // CheckForManualUpdate looks for a bundle in this folder.
            MyUtility.CreateDir("manual-update", 2000);                     // create manual-update dir

            // create log
            log = new Log($"{Program.applicationPath}\\log", "main.dbg");
            log.PreviousDirectory = $@"{Program.applicationPath}\log\previous";
            log.LogsToKeep = 2;
            // Opened before LoadProxySettings and the first ConsoleAndLog call, because both write
            // to log.
            log.Open();

            // delete any md5sum.exe and config files, from previous versions
            MyUtility.FileDelete("md5sum.exe");
            MyUtility.FileDelete("md5sum.exe.config");

            // output version
            log.Write($"Version: {NetworkDetectiveInspector.Version.version}");

            // find powershell.exe, if it doesn't exist
            if (!File.Exists(psExe))
            {
                // Fallback search used when the default path is missing; an empty result keeps the
                // default path.
                string psFile = MyUtility.GetPowershellExe();
                if (psFile != "")
                {
                    psExe = psFile;
                }
            }
            log.Write($"PowerShell Exe: {psExe}");

            // load proxy settings, if exist
            LoadProxySettings();

            // delete slow checking file, in case it exists
            MyUtility.FileDelete(updateSlowCheckingFile);

            // main loop
            while (running)
            {
                // check for update
                try
                {
                    // An empty string means either that no request was pending or that the update
                    // ran; any other text is the reason it failed. Idle passes also return empty,
                    // so the failure counter resets, and slow checking turns off, on any pass
                    // without a pending request.
                    string ret = CheckForUpdate();
                    if (ret == "")
                    {
                        consecutiveFailures = 0;

                        if (slowChecking)
                        {
                            ConsoleAndLog("UPDATE SUCCESSFUL AFTER TOO MANY FAILED UPDATES. TURNING OFF SLOW CHECKING.");
                            slowChecking = false;
                            MyUtility.FileDelete(updateSlowCheckingFile);
                        }
                    }
                    else
                    {
                        try
                        {
                            ConsoleAndLog(ret);
                            if (!slowChecking)
                            {
                                // Failures are not counted while slow checking is on; the tenth
                                // consecutive failure switches it on and writes the marker file.
                                consecutiveFailures++;
                                if (consecutiveFailures >= consecutiveFailuresMax)
                                {
                                    ConsoleAndLog("TOO MANY FAILED UPDATES. TURNING ON SLOW CHECKING.");
                                    slowChecking = true;
                                    File.WriteAllText(updateSlowCheckingFile, "");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Only errors from logging or from writing the marker reach this
                            // handler, and they go to the console alone.
                            Console.WriteLine(ex.ToString());
                        }
                    }
                }
                catch { }

                // delete request file, if exists
                try
                {
                    // Removed after every pass whatever CheckForUpdate returned, so a failed
                    // update is not retried until the request file is written again.
                    if (File.Exists(updateRequestedFile))
                    {
                        ConsoleAndLog("Removing request file...");
                        File.Delete(updateRequestedFile);
                    }
                }
                catch { }

                // check for manual update
                try
                {
                    // Each step has its own try block, so one that throws does not skip the others
                    // in this pass.
                    CheckForManualUpdate();
                }
                catch { }

                // check for main service restart
                try
                {
                    CheckForMainServiceRestart();
                }
                catch { }

                // we support a minimum of 2 second sleep
                Thread.Sleep(2000);
            }

            // close log
            log.Close();
        }

        /// <summary>
        /// Runs one web or USB update while updating.txt exists. It returns "" on success or when
        /// idle, otherwise a failure text, and an exception is returned as its full text. The
        /// server root is chosen by marker files in ..\bin, checked in the order beta, alpha,
        /// support, internal, and the first one found wins; the same choice is made again for the
        /// checksum URL.
        /// </summary>
        public string CheckForUpdate()
        {
            try
            {
                /*
                 True to restart the update log file, false to append to it.
                */
                bool verboseConsole = true;

                // Holds the last download error; it stays empty for USB requests and after a
                // successful download.
                string downloadErr = "";

                // if update not required, return blank (no error)
                if (!File.Exists(updateRequestedFile))
                    return "";

                // re-load proxy settings, just in case something has changed
                LoadProxySettings();

                // if requested, use an alternate update location
                string urlUpdateRoot = "https://download.updates.example/updates/inspector";
                if (File.Exists(@"..\bin\usebeta.txt"))
                {
                    ConsoleAndLog("Use beta has been requested, changing update URL...", verboseConsole);
                    urlUpdateRoot = "https://download.updates.example/beta";
                } else if (File.Exists(@"..\bin\usealpha.txt"))
                {
                    ConsoleAndLog("Use alpha has been requested, changing update URL...", verboseConsole);
                    urlUpdateRoot = "https://download.updates.example/alpha";
                } else if (File.Exists(@"..\bin\usesupport.txt"))
                {
                    ConsoleAndLog("Use support has been requested, changing update URL...", verboseConsole);
                    urlUpdateRoot = "https://download.updates.example/support";
                }
                else if (File.Exists(@"..\bin\useinternal.txt"))
                {
                    ConsoleAndLog("Use internal has been requested, changing update URL...", verboseConsole);
                    urlUpdateRoot = "https://download.updates.example/internal";
                }

                // check if source of update is Server or USB
                string updateFileContents = File.ReadAllText(updateRequestedFile);
                // Any text that does not contain USB, including an empty file, means the bundle is
                // downloaded from the server.
                if (!updateFileContents.Contains("USB"))
                {
                    ConsoleAndLog("DalbeTro Tools Server Update via Web was requested. Downloading update...", verboseConsole);
                    string url = BuildUrlLocation(urlUpdateRoot, updateFile);
                    // Up to maxRetries attempts. A success breaks out before the pause; each
                    // failure logs its message and waits timeBetweenChecksMs, so three failures
                    // return the third error after about three minutes.
                    for (int i = 0; i < maxRetries; i++)
                    {
                        try
                        {
                            // While verboseConsole is true, each ConsoleAndLog call overwrites
                            // update.log, so the log starts with the last message written before
                            // this point; after it, messages append.
                            verboseConsole = false;
                            WebClient web = new WebClient();
                            // WebClient uses WebRequest.DefaultWebProxy, set by LoadProxySettings,
                            // and the TLS settings made in Start.
                            web.DownloadFile(url, updateFile);
                            downloadErr = "";
                            break;
                        }
                        catch (Exception ex)
                        {
                            downloadErr = ex.Message;
                            ConsoleAndLog(ex.Message, verboseConsole);
                        }

                        ConsoleAndLog($"Trying download again in 1 minute (try {i + 1}). ", verboseConsole);
                        Thread.Sleep(timeBetweenChecksMs);
                    }
                }

                if (downloadErr != "")
                {
                    return downloadErr;
                }

                // check if update has been requested
                if (File.Exists(updateRequestedFile) && File.Exists(updateFile))
                {
                    // For a USB request this is reached only when the bundle is already in the
                    // working folder; otherwise the method returns "" and the loop deletes the
                    // request file.
                    ConsoleAndLog("Start of DalbeTro Tool Server Update...", verboseConsole);

                    // delete update folder if exists
                    ConsoleAndLog("Removing tmp folder...");
                    MyUtility.DeleteDir("tmp\\update", 2000);

                    // create update folder
                    ConsoleAndLog("Creating tmp folder...");
                    MyUtility.CreateDir("tmp\\update", 2000);

                    string urlUpdateRootForChksum = "https://download.updates.example/updates/inspector";
                    if (File.Exists(@"..\bin\usebeta.txt"))
                    {
                        urlUpdateRootForChksum = "https://download.updates.example/beta";
                        ConsoleAndLog("Use beta has been requested, changing update URL...", verboseConsole);
                    }
                    else if (File.Exists(@"..\bin\usealpha.txt"))
                    {
                        urlUpdateRootForChksum = "https://download.updates.example/alpha";
                        ConsoleAndLog("Use alpha has been requested, changing update URL...", verboseConsole);
                    } else if (File.Exists(@"..\bin\usesupport.txt"))
                    {
                        urlUpdateRootForChksum = "https://download.updates.example/support";
                        ConsoleAndLog("Use support has been requested, changing update URL...", verboseConsole);
                    }
                    else if (File.Exists(@"..\bin\useinternal.txt"))
                    {
                        urlUpdateRootForChksum = "https://download.updates.example/internal";
                        ConsoleAndLog("Use internal has been requested, changing update URL...", verboseConsole);
                    }

                    // download chksum file
                    string chksumURL = BuildUrlLocation(urlUpdateRootForChksum, chksumFile);
                    ConsoleAndLog("Downloading chksum file...");
                    try
                    {
                        WebClient web = new WebClient();
                        // Saved under a local name that differs from chksumFile; a failed download
                        // ends the update before the bundle is unpacked.
                        web.DownloadFile(chksumURL, "update.hmacsha512");
                    } catch (Exception ex)
                    {
                        return "Failed to download chksum file. " + ex.Message;
                    }

                    Thread.Sleep(2000);

                    // decompress update zip file
                    ConsoleAndLog("Unzipping update file to tmp folder...");
                    // The bundle is unpacked at this point because version.txt inside it selects
                    // which checksum line applies; nothing from it runs until the checksums match.
                    Utility.Zip.Extract(updateFile, "tmp\\update");
                    Thread.Sleep(2000);

                    // capture version number from file
                    ConsoleAndLog("Getting update version...");
                    // A missing version.txt throws, and the outer catch returns the exception
                    // text.
                    string updateVersion = File.ReadAllText(@"tmp\update\version.txt");
                    updateVersion = updateVersion.Trim();
                    if (updateVersion == "")
                    {
                        return "Update Failed. Could not determine update version.";
                    }

                    // find downloaded chksum
                    ConsoleAndLog($"Getting downloaded chksum for version {updateVersion}...");
                    // Each line is expected as a version and a checksum separated by one space.
                    // Lines with any other number of space-separated parts are skipped, and the
                    // version comparison ignores case: the line "5.1 AB12" with version.txt "5.1"
                    // yields AB12.
                    string[] lines = File.ReadAllLines("update.hmacsha512");
                    string chksumWanted = "";
                    foreach (string line in lines)
                    {
                        string newLine = line.Trim();
                        string[] items = newLine.Split(new char[] { ' ' });
                        if (items.Length != 2)
                            continue;

                        if (updateVersion.ToLower() == items[0].ToLower())
                        {
                            chksumWanted = items[1];
                            break;
                        }
                    }

                    if (chksumWanted == "")
                    {
                        return "Update Failed. Chksum for version not found.";
                    }

                    // calculate chksum (can take a few minutes)
                    ConsoleAndLog("Calculating update chksum (can take a few minutes)...");
                    // An empty result from the HMAC calculation over the downloaded zip counts as
                    // failure.
                    string ret = MyUtility.CalculateHMACSHA512FromFile(updateFile, "");
                    if (ret == "")
                    {
                        return $"Update Failed. Could not calculate update chksum.{downloadErr}";
                    }

                    // parse result
                    string chksumActual = "";
                    // Only the first space-separated token of the result is taken as the checksum;
                    // the comparison below is exact and case-sensitive.
                    string[] outs = ret.Split(new char[] { ' ' });
                    chksumActual = outs[0];

                    // compare chksums
                    ConsoleAndLog("Comparing chksums...");
                    ConsoleAndLog($"Update Chksum: {chksumActual}");
                    ConsoleAndLog($"Wanted Chksum: {chksumWanted}");
                    if (chksumActual != chksumWanted)
                        return "Update Failed. Chksums do not match.";

                    // run update script
                    ConsoleAndLog("Running update script...");
                    string args = "-NoLogo -OutputFormat Text -NonInteractive -ExecutionPolicy ByPass ; .\\da-update.ps1";
                    if (proxyFile != "")
                    {
                        args += $" -ProxyFile {proxyFile}";
                    }
                    args += " 2>&1";
                    // A script error is logged but not returned, so the pass still counts as a
                    // success.
                    downloadErr = RunCommand(psExe, args, @"tmp\update", true);
                    if (downloadErr != "")
                    {
                        ConsoleAndLog(downloadErr);
                    }

                    // delete update
                    ConsoleAndLog("Deleting update bundle...");
                    MyUtility.FileDelete(updateFile);

                    ConsoleAndLog("Update Finished.");

                    // delete update file
                    MyUtility.FileDelete(updateFile);
                }
            }
            catch (Exception ex)
            {
                // ex.ToString includes the stack trace, which the loop logs as the failure reason.
                return ex.ToString();
            }
            return "";
        }

        /// <summary>
        /// Runs cmd in Environment.CurrentDirectory plus startFolder, writing standard output to
        /// the logs line by line, and then collects standard error. It returns the error lines
        /// joined with newlines if there are any, otherwise "Exit code: N" for a non-zero exit,
        /// otherwise ""; an exception returns its message.
        /// </summary>
        public string RunCommand(string cmd, string args, string startFolder, bool forPs)
        {
            /*
             If forPs=true, data will be parsed for "Error" or "Progress" PS-specific humon-friendly messages.

             If forPs, we assume the PS output is being handled by, and respects $OutputFormat -eq "Text".

            */
            string err = "";

            try
            {
                // create process
                using Process p = new Process();

                // disable shell execute
                p.StartInfo.UseShellExecute = false;

                // redirect stdout
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true;

                // dont show result
                p.StartInfo.CreateNoWindow = true;

                // set cmd
                p.StartInfo.FileName = cmd;

                // set args
                p.StartInfo.Arguments = args;

                // set working folder
                p.StartInfo.WorkingDirectory = Environment.CurrentDirectory;
                if (startFolder != "")
                    p.StartInfo.WorkingDirectory += $"\\{startFolder}";

                // start process
                p.Start();

                // read output
                string line = "";
                while ((line = p.StandardOutput.ReadLine()) != null)
                {
                    try
                    {
                        if (forPs)
                        {
                            string newm = "";
                            // PowerShell mode drops the first two space-separated tokens: "a b
                            // Copying files" is logged as "Copying files", while a line with two
                            // or fewer tokens is logged as an empty message.
                            var items = line.Split(new char[] { ' ' });
                            if (items.Length > 2)
                            {
                                newm = items[2];
                                for (int i = 3; i < items.Length; i++)
                                    newm += " " + items[i];
                            }
                            ConsoleAndLog(newm);
                        } else
                            ConsoleAndLog(line);
                    }
                    catch { }
                }

                // read any standard error
                List<string> details = new List<string>();
                // Standard error is read only after standard output has closed.
                while ((line = p.StandardError.ReadLine()) != null)
                {
                    details.Add(line);
                }
                p.WaitForExit();
                // Standard error text takes precedence over the exit code as the result.
                if (details.Count > 0)
                {
                    return String.Join(Environment.NewLine, details.ToArray());
                }
                if (p.ExitCode != 0)
                {
                    err = $"Exit code: {p.ExitCode}";
                }
            }
            catch (Exception ex)
            {
                err = ex.Message;
            }

            return err;
        }

        /// <summary>
        /// Writes to the debug log and to update.log, not to the console, appending to update.log.
        /// </summary>
        public void ConsoleAndLog(string msg)
        {
            ConsoleAndLog(msg, false);
        }

        /// <summary>
        /// Each message is stamped with the local time and written to the debug log and to
        /// update.log in the working folder. restartFile true overwrites update.log with this
        /// message to begin a new run, false appends to it. Write failures are ignored.
        /// </summary>
        public void ConsoleAndLog(string msg, bool restartFile)
        {
            try
            {
                string m = DateTime.Now.ToString() + " " + msg + Environment.NewLine;
                log.Write(m);

                if (restartFile)
                {
                    System.IO.File.WriteAllText("update.log", m);
                } else
                {
                    System.IO.File.AppendAllText("update.log", m);
                }
            }
            catch { }
        }

        /// <summary>
        /// Reads all of standard output and then all of standard error, both trimmed. stdErr
        /// receives the error text, or an exception message, and the return value is the output, or
        /// "" if the process could not start.
        /// </summary>
        public static string RunCommandGetOutput(string cmd, string args, ref string stdErr)
        {
            string ret = "";
            try
            {
                // create process
                Process p = new Process();

                // disable shell execute
                p.StartInfo.UseShellExecute = false;

                // redirect stdout
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true;

                // dont show result
                p.StartInfo.CreateNoWindow = true;

                // set cmd
                p.StartInfo.FileName = cmd;

                // set args
                p.StartInfo.Arguments = args;

                // set working folder
                p.StartInfo.WorkingDirectory = Environment.CurrentDirectory;

                // start process
                p.Start();

                // get output
                ret = p.StandardOutput.ReadToEnd().Trim();
                stdErr = p.StandardError.ReadToEnd().Trim();
            }
            catch (Exception ex)
            {
                stdErr = ex.Message;
            }

            return ret;
        }

        /// <summary>
        /// Reads ..\bin\proxy.settings as label=value lines. Labels ignore case, a later line
        /// overrides an earlier one, and epwd values are decrypted with EncryptionUtil.DecryptFIPS;
        /// a line whose parsing throws is logged and skipped.
        /// </summary>
        public void LoadProxySettings()
        {
            // load proxy information, if exists
            try
            {
                // Reset first, so when the file is gone or its port is invalid the script no
                // longer receives -ProxyFile.
                proxyFile = "";

                string settingsFile = @"..\bin\proxy.settings";
                log.Write("Checking for proxy settings file...");
                if (File.Exists(settingsFile))
                {
                    log.Write("Proxy settings file exists. Loading settings...");

                    // load in settings
                    var lines = File.ReadAllLines(settingsFile);
                    string host = "";
                    string port = "";
                    string user = "";
                    string pwd = "";
                    foreach (string line in lines)
                    {
                        try
                        {
                            string newline = line.Trim();
                            string label = MyUtility.GetStringBefore(newline, "=").ToLower();
                            string value = MyUtility.GetStringAfter(newline, "=");
                            if (label == "host")
                            {
                                host = value;
                            }
                            else if (label == "port")
                            {
                                port = value;
                            }
                            else if (label == "user")
                            {
                                user = value;
                            }
                            else if (label == "pwd")
                            {
                                pwd = value;
                            }
                            else if (label == "epwd")
                            {
                                pwd = EncryptionUtil.DecryptFIPS(value);
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Write("Invalid line: " + line);
                            log.Write("Reason: " + ex.Message);
                        }
                    }

                    log.Write("Proxy Settings:");
                    log.Write("  Host: " + host);
                    log.Write("  Port: " + port);
                    // Only host, port and user are logged; the password is not.
                    log.Write("  User: " + user);

                    // check that port is valid integer
                    int p = 0;
                    // A non-numeric or empty port returns here without changing
                    // WebRequest.DefaultWebProxy.
                    if (!Int32.TryParse(port, out p))
                    {
                        log.Write("Port is not a valid integer. Proxy not being enabled.");
                        return;
                    }

                    var proxy = new System.Net.WebProxy(host, p);
                    // Credentials are attached only when a user is given; pwd may still be empty.
                    if (user != "")
                    {
                        log.Write($"Creating credentials with user '{user}'...");
                        // Providing Username and Password while Creating an Object of "NetworkCredential" Class
                        proxy.Credentials = new System.Net.NetworkCredential(user, pwd);
                    }

                    // enable
                    log.Write("Enabling proxy...");
                    // Setting the default proxy affects every later WebClient download in the
                    // process.
                    System.Net.WebRequest.DefaultWebProxy = proxy;
                    log.Write("Proxy enabled.");

                    proxyFile = settingsFile;
                }
                else
                {
                    log.Write("Proxy settings file does not exists.");
                }
            }
            catch (Exception) { }

        }

        void CheckForManualUpdate()
        {
            string manualUpdateFile = Path.Combine("manual-update", updateFile);
            try
            {
                // if manual update not required, return
                if (!File.Exists(manualUpdateFile))
                    return;

                // if manual update detected, write to console
                bool verboseConsole = true;
                // This is the only message written with restartFile true, so update.log begins
                // afresh with it; every later message appends.
                ConsoleAndLog("Update via Manual mode has been requested...", verboseConsole);
                verboseConsole = false;

                ConsoleAndLog("Start of DalbeTro Tool Server Update...", verboseConsole);

                // delete update folder if exists
                ConsoleAndLog("Removing tmp folder...");
                MyUtility.DeleteDir("tmp\\update", 2000);

                // create update folder
                ConsoleAndLog("Creating tmp folder...");
                MyUtility.CreateDir("tmp\\update", 2000);

                // copy update zip to here, so we can extract
                ConsoleAndLog("Copying update file into update location...");
                MyUtility.CopyFile(manualUpdateFile, updateFile);

                // wait for system
                Thread.Sleep(2000);

                // decompress update zip file
                ConsoleAndLog("Unzipping update file to tmp folder...");
                Utility.Zip.Extract(updateFile, "tmp\\update");
                Thread.Sleep(2000);

                // run update script
                ConsoleAndLog("Running update script...");
                string args = "-NoLogo -OutputFormat Text -NonInteractive -ExecutionPolicy ByPass ; .\\da-update.ps1";
                if (proxyFile != "")
                {
                    args += $" -ProxyFile {proxyFile}";
                }
                args += " 2>&1";
                // Script errors are only logged; both copies of the bundle are still deleted
                // below.
                string ret = RunCommand(psExe, args, @"tmp\update", true);
                if (ret != "")
                {
                    ConsoleAndLog(ret);
                }

                ConsoleAndLog("Update Finished.");

                // delete update
                ConsoleAndLog("Deleting update files...");
                MyUtility.FileDelete(updateFile);

                // delete manual update request file
                MyUtility.FileDelete(manualUpdateFile);

                ConsoleAndLog("Done.");
            }
            catch { }
        }

        /// <summary>
        /// The file's text is used as the service name exactly as read. The file is deleted before
        /// the stop, so a failed restart is not repeated on the next pass. Stop and start each wait
        /// up to 5000 ms, with a 2000 ms pause between them, and each result is logged, where empty
        /// means success.
        /// </summary>
        void CheckForMainServiceRestart()
        {
            try
            {
                // check for request
                if (File.Exists(restartNdaFile))
                {
                    ConsoleAndLog("Restart of main service requested...");

                    // find name of service
                    string svcName = File.ReadAllText(restartNdaFile);
                    ConsoleAndLog("Service Name: " + svcName);

                    // delete 
                    MyUtility.FileDelete(restartNdaFile);

                    // stop service
                    ConsoleAndLog("Stopping service...");
                    string res = ServiceUtility.ServiceStop(svcName, 5000);
                    ConsoleAndLog("Result: " + res);

                    // wait 2 seconds
                    Thread.Sleep(2000);

                    // start service
                    ConsoleAndLog("Starting service...");
                    res = ServiceUtility.ServiceStart(svcName, 5000);
                    ConsoleAndLog("Result: " + res);
                }
            }
            catch { }
        }

        /// <summary>
        /// The override wins. Otherwise main.cfg is read as plain text, and the value after
        /// "deviceid=" up to the next carriage return is trimmed and upper-cased, so
        /// "deviceid=ab12" followed by CR LF gives "AB12". A read error is logged and gives "".
        /// </summary>
        string GetDeviceId()
        {
            try
            {
                if (Program.deviceIdOverride != "") return Program.deviceIdOverride.Trim().ToUpper();
                string xml = File.ReadAllText(mainCfg);
                string val = MyUtility.GetStringBetween(xml, "deviceid=", "\r").Trim().ToUpper();
                return val;
            }
            catch (Exception ex)
            {
                ConsoleAndLog(ex.ToString());
            }
            return "";
        }

        /// <summary>
        /// Without a device id the URL is just base/filename. With one it adds id, src=us and
        /// random=Environment.TickCount, for example
        /// base/DiscoveryAgentUpdate.zip?id=AB12&amp;src=us&amp;random=123456; the tick value makes
        /// successive URLs differ. Errors are logged and give "".
        /// </summary>
        string BuildUrlLocation(string urlBase, string filename)
        {
            try
            {
                string deviceId = GetDeviceId();
                string url = $"{urlBase}/{filename}";

                // write info
                ConsoleAndLog("Device ID: " + deviceId);

                // build url
                if (deviceId != "") {
                    url = $"{url}?id={deviceId}&src=us&random={Environment.TickCount}";
                }

                return url;
            }
            catch (Exception ex)
            {
                ConsoleAndLog(ex.ToString());
            }
            return "";
        }
    }



}
