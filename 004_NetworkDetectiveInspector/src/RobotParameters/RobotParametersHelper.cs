/*
 * Collects OS details for the local machine into four public string fields. Version and build come
 * from WMI Win32_OperatingSystem, the domain role from Win32_ComputerSystem, EditionID from the
 * registry, and the PowerShell version from an in-process PowerShell runspace.
 * GetRobotParameterData must run before the fields are read; each lookup catches and logs its own
 * failure, leaving that field at its earlier value. Separate static overloads check a device id, a
 * service object and command parameters, then hand them to SaveOrangeParameters.
 */
using System;
using System.Management;
using System.Runtime.Remoting.Messaging;
using NetworkDetectiveInspector.com.evlatro.go;
using Microsoft.Win32;
using NetworkDetectiveHelper;
using NetworkDetectiveInspector;
using Utility;

namespace NetworkDetectiveInspector.RobotParameters {
  public class RobotParametersHelper {
    private readonly Utility.Log log;
    /// <summary>
    /// All four fields start as "" and keep that value when their lookup fails before assigning.
    /// </summary>
    public string osConfig = "";
    public string osVersion = "";
    public string osEditionId = "";
    public string psVersion = "";

    public RobotParametersHelper(Utility.Log log) {
      this.log = log;
    }

    //Get OS and Product Information
    public void GetRobotParameterData() {
      //OS Version
      try {
        string sp = "";

        //The Win32_OperatingSystem WMI class doesn't exist before W2K, but can be queried even on NT4 so we don't need to use a second method of getting this info for NT4
        ObjectQuery oq = new ObjectQuery("SELECT Version, CSDVersion, BuildNumber FROM Win32_OperatingSystem");
        ManagementObjectSearcher query1 = new ManagementObjectSearcher(oq);
        // Each WMI query waits at most 30 seconds.
        query1.Options.Timeout = new System.TimeSpan(0, 0, 30);
        ManagementObjectCollection queryCollection1 = query1.Get();
        foreach (ManagementObject mo in queryCollection1) {
          osVersion = Utility.MyUtility.GetProperty(mo, "Version", "unknown");
          sp = Utility.MyUtility.GetProperty(mo, "CSDVersion", "unknown");
          // osVersion is rebuilt from Version on each row, so with several rows the last one wins.
          // For example, "6.1.7601", "Service Pack 1" and "7601" give "6.1.7601 Service Pack 1
          // (Build 7601)".
          osVersion = osVersion + " " + sp;
          sp = Utility.MyUtility.GetProperty(mo, "BuildNumber", "unknown");
          osVersion = osVersion + " (Build " + sp + ")";
        }
      } catch (System.Exception ex) {
        log.Write("Error getting OS Version: " + ex.Message);
      }
      //end os version

      //OS configuration
      try {
        ObjectQuery oq = new ObjectQuery("SELECT DomainRole FROM Win32_ComputerSystem");
        ManagementObjectSearcher query1 = new ManagementObjectSearcher(oq);
        query1.Options.Timeout = new System.TimeSpan(0, 0, 30);
        ManagementObjectCollection queryCollection1 = query1.Get();
        foreach (ManagementObject mo in queryCollection1) {
          try {
            osConfig = Utility.MyUtility.GetProperty(mo, "DomainRole", "");
            // DomainRole codes 0 to 5 map to names; any other value, including the "" fallback,
            // becomes "Unknown".
            if (osConfig == "0") osConfig = "Standalone Workstation";
            else if (osConfig == "1") osConfig = "Member Workstation";
            else if (osConfig == "2") osConfig = "Standalone Server";
            else if (osConfig == "3") osConfig = "Member Server";
            else if (osConfig == "4") osConfig = "Backup Domain Controller";
            else if (osConfig == "5") osConfig = "Primary Domain Controller";
            else osConfig = "Unknown";
          } catch (System.Exception ex) {
            log.Write("Error getting OS Configuration: " + ex.Message);
          }
        }

        //EditionID - if this causes an exception, ignore it
        try {
          // Since we're using AnyCPU, use the 64 bit registry so we don't miss any MS apps stored there.
          RegistryView registry = Environment.Is64BitOperatingSystem
            ? RegistryView.Registry64
            : RegistryView.Registry32;
          osEditionId = GetEditionID(registry);
        } catch (System.Exception ex) {
          log.Write("Error getting OS EditionID: " + ex.Message);
        }
        //end EditionID

        //PowerShell Version - if this causes an exception, ignore it
        try {
          psVersion = GetPowerShellVersion();
        } catch (System.Exception ex) {
          log.Write("Error getting PowerShell Version: " + ex.Message);
        }
        //end PowerShell Version
      } catch (System.Exception ex) {
        // The EditionID and PowerShell steps sit inside this outer try, so if the DomainRole query
        // itself throws they are skipped and osEditionId and psVersion stay "".
        log.Write("Error getting OS Configuration: " + ex.Message);
      }
      //end os configuration
    }

    /// <summary>
    /// Retrieves the Windows EditionID from the registry using the specified RegistryView.
    /// </summary>
    public static string GetEditionID(RegistryView registryViewBit) {
      // Only the explicit 32-bit or 64-bit views are accepted; RegistryView.Default throws here.
      if (registryViewBit != RegistryView.Registry32 && registryViewBit != RegistryView.Registry64) {
        throw new ArgumentException("Invalid RegistryView specified. Must be either Registry32 or Registry64.");
      }

      using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryViewBit)
      .OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion")) {
        // A missing key or value returns "UNKNOWN", while a value of a non-string type yields null
        // through the as cast.
        if (key != null && key.GetValue("EditionID") != null) {
          return key.GetValue("EditionID") as string;
        }

        return "UNKNOWN";
      }
    }

    public static string GetPowerShellVersion() {
      string psVersion = "unknown";

      try {
        // Try PowerShell 3+ typed object
        using (System.Management.Automation.PowerShell ps = System.Management.Automation.PowerShell.Create()) {
          ps.AddScript("$PSVersionTable.PSVersion");
          var result = ps.Invoke();

          if (result.Count > 0) {
            // The cast assumes the first output object wraps a System.Version. If it does not, the
            // exception is swallowed below and "unknown" is returned, so the caller's catch rarely
            // sees PowerShell errors.
            var version = (System.Version)result[0].BaseObject;
            psVersion = version.ToString();
          }
        }
      } catch {
        // Silent fail (simulating the "keep going" behavior)
      }

      return psVersion;
    }

    internal static void SendParameterToRobotParameters(string deviceId, fmit_na_ws fmitWs, CommandParameter parameter) {
      if (parameter == null) {
        throw new ArgumentNullException(nameof(parameter), "parameter cannot be null.");
      }
      // The single-parameter form checks only for a null parameter and leaves the other checks to
      // the array overload.
      var parameters = new CommandParameter[] { parameter };
      SendParameterToRobotParameters(deviceId, fmitWs, parameters);
    }

    internal static void SendParameterToRobotParameters(string deviceId, fmit_na_ws fmitWs, CommandParameter[] parameters) {
      if (string.IsNullOrWhiteSpace(deviceId)) {
        throw new ArgumentException("deviceId cannot be null or whitespace.", nameof(deviceId));
      }
      if (fmitWs == null) {
        throw new ArgumentNullException(nameof(fmitWs), "fmit_na_ws instance cannot be null.");
      }
      if (parameters == null) {
        throw new ArgumentNullException(nameof(parameters), "parameters array cannot be null.");
      }

      // The array is passed on as given, so it may be empty or contain null elements.
      fmitWs.SaveOrangeParameters(deviceId, parameters);
    }
  }
}
