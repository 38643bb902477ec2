/*
 * Startup and settings code for the main form. OpenSettings loads settings.xml into the shared
 * `settings` document, and it must run before navigate or LoadSettings, which both read
 * `settings.Root`. LoadSettings rebuilds the open serial ports in `lezer` and the per-port
 * permission table from the Readers entries, and it sets `vingerScannerPresent`, which LoadFingers
 * later checks before calling the API. navigate reloads the settings and makes sure a persistent
 * hardware GUID exists. It then starts SignalR under that GUID and launches a browser window on
 * the VO URL carrying the GUID and an optional token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.IO.Ports;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.Http.Connections.Client;

using Neurotec.Biometrics;
using Neurotec.Images;
using System.Xml.Linq;
using System.Diagnostics;
using System.Threading;
using LorsaVex.Shell.Forms_Settings;
using LorsaVex.Shell.Classes;
using Newtonsoft.Json;
using System.Linq.Expressions;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Data.SqlClient;

namespace LorsaVex.Shell
{   
    public partial class MainForm : Form
    {
        /// <summary>
        /// Fetches fingerprint templates into `myFingers` by posting an empty JSON object to the
        /// Fingers2 endpoint, and keeps them only when the response's `result` is "ok".
        /// </summary>
        void LoadFingers()
        {
            try
            {

                // Reset first, so that when there is no scanner or the request fails, callers see
                // an empty list rather than the previous data.
                myFingers = new List<fingerscanClass>();
                if (!vingerScannerPresent) { return; }
                myWebClient webClient = new myWebClient(token);
                webClient.Headers[HttpRequestHeader.ContentType] = "application/json";
                string output = webClient.UploadJson(Functions.apiUrl + "vo/Fingers2/", "{}");
                dynamic FingerResult = JsonConvert.DeserializeObject(output);
                // Appending "" turns a missing `result` or `fingerData` token into an empty
                // string, so the comparison simply fails instead of throwing.
                if (((FingerResult != null) && (Convert.ToString(FingerResult["result"] + "") == "ok")))
                {
                    myFingers = JsonConvert.DeserializeObject<List<fingerscanClass>>(Convert.ToString(FingerResult["fingerData"] + ""));
                }
            }
            catch (Exception ex)
            {
                handleException(ex, "LoadFingers");
            }
        }
        void SendMessageToVO(string message)
        {
            SignalR_Say(message);
        }
        /// <summary>
        /// With `noBrowser` set, the settings reload, hardware id check and SignalR start still
        /// run; only the browser launch is skipped.
        /// </summary>
        protected void navigate(bool noBrowser = false)
        {
            // Breadcrumb shown in the error box. For example, "a1;a2;" means the failure came
            // after LoadSettings but before the SignalR connection finished.
            string runningPosition = "";
            try
            {
                runningPosition = runningPosition + "a1;";
                LoadSettings();
                runningPosition = runningPosition + "a2;";
                bool writeSettings = false;
                // `new Guid()` equals Guid.Empty, which below means "no id stored yet".
                hardwareId = new Guid();
                XElement general = settings.Root.Element("General");
                if (general == null)
                {
                    settings.Root.Add(new XElement("General"));
                    general = settings.Root.Element("General");
                    writeSettings = true;
                }
                var hardwareIdElement = general.Element("HardwareId");
                if (hardwareIdElement != null)
                {
                    string hardwareIdstr = hardwareIdElement.Value;
                    if (!string.IsNullOrEmpty(hardwareIdstr))
                    {
                        // A malformed stored value makes the Guid constructor throw, and the outer
                        // catch then ends navigate before SignalR is started.
                        hardwareId = new Guid(hardwareIdstr);
                    }
                }
                // Only when no usable id was read is a fresh GUID created and written into the
                // settings, so later starts reuse the same id.
                if (hardwareId == Guid.Empty)
                {
                    general.Add(new XElement("HardwareId"));
                    hardwareIdElement = general.Element("HardwareId");
                    writeSettings = true;
                    hardwareId = Guid.NewGuid();
                    hardwareIdElement.Value = hardwareId.ToString();
                }
                // The file is written only when the General section or the hardware id was added.
                if (writeSettings)
                {
                    settings.Save(Application.StartupPath + "\\settings.xml");
                }
                // Blocks until the connection attempt completes; a failure surfaces as an
                // exception from Wait and lands in the outer catch.
                SignalR_Start(hardwareId.ToString()).Wait();
                runningPosition = runningPosition + "a4;";
                Text = "LorsaVex - " + Functions.url_VO;
                runningPosition = runningPosition + "b;";
                if (!noBrowser)
                {
                    Process browserProcess = new Process();
                    string TokenString = "";
                    if (loginResult != null)
                    {
                        if (!string.IsNullOrWhiteSpace(loginResult.token))
                        {
                            TokenString = "?token=" + loginResult.token;
                        }
                    }
                    // The result is "{url_VO}/{hardwareId}?token={token} --new-window", and the
                    // token part is left out when there is no login token.
                    browserProcess.StartInfo.Arguments = string.Format("{0}/{1}{2} --new-window", Functions.url_VO, hardwareId, TokenString);
                    // This flag starts out true, so the first attempt always runs. The fallbacks
                    // are the cached or discovered filename, then chrome.exe, then msedge.exe;
                    // each catch swallows a failed Start so the next candidate is tried.
                    bool browserNotStarted = true;
                    if (browserNotStarted)
                    {
                        try
                        {
                            // `processFilename` persists between calls, so the lookup through
                            // Functions.getProcessFilename happens only while it is still empty.
                            if (string.IsNullOrWhiteSpace(processFilename))
                            {
                                startedBrowser="chrome";
                                processFilename = Functions.getProcessFilename();
                            }
                            browserProcess.StartInfo.FileName = processFilename;
                            browserProcess.Start();
                            browserNotStarted = false;
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    if (browserNotStarted)
                    {
                        try
                        {
                            startedBrowser="chrome";
                            processFilename = @"chrome.exe";
                            browserProcess.StartInfo.FileName = processFilename;
                            browserProcess.Start();
                            browserNotStarted = false;
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    if (browserNotStarted)
                    {
                        try
                        {
                            startedBrowser = "msedge";
                            processFilename = @"msedge.exe";
                            browserProcess.StartInfo.FileName = processFilename;
                            browserProcess.Start();
                            browserNotStarted = false;
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    // None of the candidates could be started, so the user is told and the whole
                    // process exits.
                    if (browserNotStarted)
                    {
                        MessageBox.Show("LorsaVex met hardware kan geen geschikte browser vinden om op te starten");
                        allowClose = true;
                        Environment.Exit(0);
                        return;
                    }
                    // Waits one second so the new window can get a main window handle. `chrome`
                    // ends up as the last process with that name that has a window, and that may
                    // be a browser window that was already open.
                    Thread.Sleep(1000);
                    Process[] processes = Process.GetProcessesByName(startedBrowser);
                    foreach (Process process in processes)
                    {
                        if (process.MainWindowHandle == IntPtr.Zero)
                        {
                            continue;
                        }
                        chrome = process;
                    }
                    runningPosition = runningPosition + "d;";
                }
            }
            catch (Exception ex)
            {
                // Shows the breadcrumb before the shared exception handler runs.
                MessageBox.Show("probleem: (" + runningPosition + "): " + ex.Message);
                handleException(ex, "navigate");
            }
        }

        /// <summary>
        /// Reads settings.xml from the startup folder. A missing file, or one that fails to read or
        /// parse, leaves `settings` as an empty document with a PartnerSettings root.
        /// </summary>
        private void OpenSettings()
        {
            try
            {
                settingFile = Application.StartupPath + "\\settings.xml";
                if (!File.Exists(settingFile))
                {
                    settings = new XDocument();
                    settings.Add(new XElement("PartnerSettings"));
                }
                else
                {
                    settings = XDocument.Parse(File.ReadAllText(settingFile));
                }
            }
            catch (Exception ex)
            {
                handleException(ex, "OpenSettings");
                settings = new XDocument();
                settings.Add(new XElement("PartnerSettings"));
            }
        }
        System.Collections.Generic.Dictionary<string, string> ReaderPermissionsOld { get; set; }
        /// <summary>
        /// Keyed by port name. Finger scanners are keyed as "V" plus their Vingerscanner value, so
        /// they cannot clash with serial port names.
        /// </summary>
        System.Collections.Generic.Dictionary<string, portInfo> ReaderPermissionsNew { get; set; }
        private void LoadSettings()
        {
            try
            {
                // Closes the previously opened ports first, so reopening the same port names below
                // does not fail because they are still in use.
                ClearSettings();
                ReaderPermissionsNew = new System.Collections.Generic.Dictionary<string, portInfo>();
                var element = settings.Root;
                if (element == null)
                {
                    element = new XElement("PartnerSettings");
                    settings.Add(element);
                }
                // A missing Readers element is added only in memory; this method does not save it.
                var readers = element.Elements("Readers").FirstOrDefault();
                if (readers == null)
                {
                    readers = new XElement("Readers");
                    element.Add(readers);
                }
                var readersItems = readers.Elements("Reader");
                foreach (XElement reader in readersItems)
                {
                    string comport = reader.Element("Comport")?.Value;
                    if (reader.Element("Type")?.Value == "Vinger")
                    {
                        vingerScannerPresent = true;
                        comport = "V" + reader.Element("Vingerscanner")?.Value;
                    }
                    int Baudrate;
                    // When the Baudrate element is missing or not numeric, Baudrate stays 0.
                    int.TryParse(reader.Element("Baudrate")?.Value ?? "0", out Baudrate);
                    string parityValue = reader.Element("Parity")?.Value;
                    Parity parity = Parity.None;
                    // A missing or unrecognised Parity value falls back to None.
                    switch (parityValue)
                    {
                        case "Even":
                            parity = Parity.Even;
                            break;
                        case "Mark":
                            parity = Parity.Mark;
                            break;
                        case "Odd":
                            parity = Parity.Odd;
                            break;
                        case "Space":
                            parity = Parity.Space;
                            break;
                    }
                    int DataBits;
                    // The default of 8 applies only when the element is missing. A value that is
                    // present but not numeric makes TryParse set DataBits to 0.
                    int.TryParse(reader.Element("Databits")?.Value ?? "8", out DataBits);
                    StopBits stopbits = StopBits.One;
                    string stopBitsValue = reader.Element("Stopbits")?.Value;
                    // "0", "1.5" and "2" map to their StopBits values; anything else, including a
                    // missing value, gives One.
                    switch (stopBitsValue)
                    {
                        case "0":
                            stopbits = StopBits.None;
                            break;
                        case "1.5":
                            stopbits = StopBits.OnePointFive;
                            break;
                        case "2":
                            stopbits = StopBits.Two;
                            break;
                    }
                    // A second reader on a port already in the table is skipped and reported to
                    // VO. For example, two readers on COM3 keep only the first one.
                    if (!string.IsNullOrWhiteSpace(comport) && ReaderPermissionsNew.ContainsKey(comport))
                    {
                        SendMessageToVO("voMessage:" + JsonConvert.SerializeObject(new LorsaVex.Shell.Classes.voMessage($"U heeft twee lezers ingesteld op {comport}, pas dit aan a.u.b.", "info")));
                        continue;
                    }
                    // These three elements and Type are read without null checks. If one is
                    // missing, the exception goes to the outer catch and the remaining readers are
                    // not loaded.
                    bool ControleBalie = (reader.Element("ControleBalie").Value == "1");
                    bool ControleKassa = (reader.Element("ControleKassa").Value == "1");
                    bool ControleToekennen = (reader.Element("ControleToekennen").Value == "1");
                    portInfo pInfo = new portInfo(ControleBalie, ControleToekennen, ControleKassa);
                    ReaderPermissionsNew.Add(comport, pInfo);
                    // Finger readers get only a permission entry and no serial port.
                    if (reader.Element("Type").Value != "Vinger")
                    {
                        SerialPort serialPort = new SerialPort(comport, Baudrate, parity, DataBits, stopbits);
                        try
                        {
                            string code = reader.Element("Code").Value;
                            serialPort.Open();
                            // Ports are added to `lezer` only after a successful Open, so
                            // ClearSettings closes only ports that were actually opened.
                            serialPort.DataReceived += LezerDataOntvangen;
                            lezer.Add(new SerialPortClass(serialPort, code));
                        }
                        catch
                        {
                            // The permission entry for this port was already added above, so it
                            // stays even though no port is listening.
                            message($"U heeft een scanner ingesteld op {comport}, maar deze is niet aanwezig", "LorsaVex", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                handleException(ex, "LoadSettings");
            }
        }
        /// <summary>
        /// If any Close throws, the loop stops and `lezer` keeps its old list, because the reset
        /// comes after the loop.
        /// </summary>
        void ClearSettings()
        {
            try
            {
                foreach (SerialPortClass serial in lezer)
                {
                    serial.serialPort.Close();
                }
                lezer = new List<SerialPortClass>();
            }
            catch (Exception ex)
            {
                handleException(ex, "ClearSettings");
            }
        }
        CashRegisterTicketClass printCashRegisterTicketClass { get; set; }
    }
}
