/*
 * Dispatches each text command received by the main form to the matching hardware, printing,
 * settings or lifecycle action, and sends results back with SendMessageToVO. Messages that begin
 * with "{" are ignored, and a "TourOpen" prefix is handled before the main switch. The switch
 * handles exact command strings first; anything else falls to the default branch, which tests
 * prefixes in a fixed order and passes the rest of the text as a parameter. The handlers share the
 * form's fields: the settings XML document, the flags read after modal dialogs close, the browser
 * processes, and the customer and member ids. Any exception thrown inside is passed to
 * handleException together with the message text.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Neurotec.Biometrics;
using Neurotec.DeviceManager;
using Neurotec.Licensing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.IO.Ports;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Drawing;
using System.Drawing.Printing;
using Microsoft.AspNetCore.Http.Connections;
using Timer = System.Windows.Forms.Timer;
using Sentry;
using LorsaVex.Shell.Classes;
using WebCam_Capture;

namespace LorsaVex.Shell
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Runs one received command to completion before returning. Modal dialogs, printing and
        /// browser start-up all block inside this call, so the next message is only handled after
        /// they finish. The method returns nothing; every reply goes out through SendMessageToVO or
        /// a local message box.
        /// </summary>
        private void messageReceived(string message)
        {
            try
            {
                // The tourniquet prefix is checked on its own before the switch. For example,
                // "TourOpen" opens with an empty id and "TourOpen3" opens tourniquet "3". The
                // message then still reaches the switch, where it matches no case and no default
                // prefix, so nothing else runs.
                string tourniquetCmd = "TourOpen";
                // Text starting with "{" is treated as a JSON payload that this handler does not
                // process. It returns at once, before any command matching. The comparison is
                // ordinal, so only a literal opening brace counts.
                if (message.StartsWith("{", StringComparison.Ordinal))
                {
                    return;
                }
                if(message.StartsWith(tourniquetCmd))
                {
                    if (message == tourniquetCmd)
                    {
                        openTourniquet("");
                    }
                    else 
                    {
                        string tourniquetId = message.Substring(tourniquetCmd.Length);
                        openTourniquet(tourniquetId);
                    }
                }

                switch (message)
                {
                    // Exact-match alias that opens the tourniquet with an empty id, the same as a
                    // bare "TourOpen".
                    case "TourniquetOpen":
                        {
                            openTourniquet("");
                            break;
                        }
                    case "closeVOmetHardware":
                        {
                            // Each command that shuts the application down sets allowClose
                            // immediately before Application.Exit; keep that order when adding new
                            // exit paths.
                            allowClose = true;
                            Application.Exit();
                            break;
                        }
                    case "Login":
                        {
                            // Settings are cleared before they are loaded, so values from a
                            // previous login cannot survive into the new session.
                            ClearSettings();
                            LoadSettings();
                            break;
                        }
                    case "Logout":
                        {
                            // Both browser windows are asked to close before exit. A failure on
                            // either one, for example because the process has already ended, is
                            // swallowed so that the remaining steps still run.
                            ClearSettings();
                            if (chrome != null)
                            {
                                try
                                {
                                    chrome.CloseMainWindow();
                                }
                                catch (Exception) { }
                            }
                            if (customerScreenProcess != null)
                            {
                                try
                                {
                                    customerScreenProcess.CloseMainWindow();
                                }
                                catch (Exception) { }
                            }
                            allowClose = true;
                            Application.Exit();
                            break;
                        }

                    case "CreatePhoto":
                        {                            
                            createPhoto("");
                            break;
                        }
                    // Shows the card-detection dialog modally in card-registration mode. The
                    // registercard flag is set before the dialog opens and tested after it
                    // returns. If it is still set at that point, the flag is cleared and
                    // "NewCard-1" is reported. Code that runs while the dialog is open can clear
                    // the flag to suppress that reply.
                    case "RegisterCard":
                        {
                            registercard = true;
                            autoDetectComForm = new AutoDetectComForm(false, false);
                            autoDetectComForm.StartPosition = FormStartPosition.Manual;
                            // Centres the dialog horizontally and places it a quarter of the way
                            // down the primary screen. For example, a 1920×1080 screen and a
                            // 600×400 dialog give x = (1920−600)/2 = 660 and y = (1080−400)/4 =
                            // 170.
                            int x = (Screen.PrimaryScreen.Bounds.Width - autoDetectComForm.Width) / 2;
                            int y = (Screen.PrimaryScreen.Bounds.Height - autoDetectComForm.Height)/4;
                            autoDetectComForm.Location = new Point(x, y);
                            autoDetectComForm.TopMost = true;
                            // ShowDialog blocks until the dialog closes. Only after that are the
                            // flag test, the Dispose call and the clearing of the field reached.
                            autoDetectComForm.ShowDialog(this.Owner);
                            if(registercard)
                            {                                
                                registercard = false;
                                SendMessageToVO("NewCard-1");
                            }
                            // The dialog is disposed and the field set to null, so no later
                            // command can reach the closed form through autoDetectComForm.
                            autoDetectComForm.Dispose();
                            autoDetectComForm = null;
                            break;
                        }
                    case "ShowSettingsTourniquets":
                        {
                            showSettingsTourniquet();
                            break;
                        }
                    case "ShowSettingsPin":
                        {
                            showSettingsPin();
                            break;
                        }
                    case "ShowSettingsWebcam":
                        {
                            // The webcam wrapper is created lazily the first time its settings are
                            // requested and kept in the field for later use.
                            if (webcam == null)
                            {
                                webcam = new WebCamCapture();
                            }
                            webcam.Settings();
                            break;
                        }
                    case "ShowSettingsPrinters":
                        {
                            showSettingsPrinters();
                            break;
                        }
                    case "ShowSettingsCashdrawer":
                        {
                            showSettingsCashdrawer();
                            break;
                        }
                    case "CashdrawerOpen":
                        {
                            // When opening the drawer fails, the raw exception text is sent back
                            // as a plain message. The longer "CashdrawerOpen…" form in the default
                            // branch instead wraps errors in a voMessage.
                            try
                            {
                                Functions.CashDrawerOpen(settings);
                            }
                            catch(Exception ex)
                            {
                                SendMessageToVO(ex.Message);
                            }
                            break;
                        }
                    case "RequestCashDrawerConnected":
                        {
                            // Settings are reopened first so the check reads the current
                            // CashDrawer values. A reply goes out only when CashDrawerPresent is
                            // exactly "YES"; otherwise nothing is sent.
                            OpenSettings();
                            bool cashDrawerConnected = false;
                            // The null-conditional on Root avoids an exception when the settings
                            // document has no root element yet.
                            if (settings.Root?.Element("CashDrawer") != null)
                            {
                                cashDrawerConnected = Functions.GetElementValue(settings.Root.Element("CashDrawer"), "CashDrawerPresent") == "YES";
                            }
                            if (cashDrawerConnected)
                            {
                                SendMessageToVO("CashDrawerConnected");
                            }
                            break;
                        }
                    case "SearchMemberCashRegister":
                        {
                            // Same dialog flow as RegisterCard, but with the onlyCashRegister
                            // flag. That flag is always false after the dialog returns, and no
                            // reply is sent.
                            onlyCashRegister = true;
                            autoDetectComForm = new AutoDetectComForm(false, false);
                            autoDetectComForm.StartPosition = FormStartPosition.Manual;
                            int x = (Screen.PrimaryScreen.Bounds.Width - autoDetectComForm.Width) / 2;
                            int y = (Screen.PrimaryScreen.Bounds.Height - autoDetectComForm.Height)/4;
                            autoDetectComForm.Location = new Point(x, y);
                            autoDetectComForm.TopMost = true;
                            autoDetectComForm.ShowDialog(this.Owner);
                            if(onlyCashRegister)
                            {
                                onlyCashRegister = false;
                            }
                            autoDetectComForm.Dispose();
                            autoDetectComForm = null;
                            break;
                        }
                    case "RequestPinConnected":
                        {
                            OpenSettings();
                            bool pinconnected = false;
                            if (settings.Root.Element("Pin") != null)
                            {
                                pinconnected = Functions.GetElementValue(settings.Root.Element("Pin"), "Present") == "TRUE";
                            }
                            break;
                        }
                    case "GetScreenWidth":
                        {
                            var customerWidth = Screen.PrimaryScreen.Bounds.Width - 400;
                            var customerHeight = Screen.PrimaryScreen.Bounds.Height - 200;

                            var windowLeft = 400;
                            var windowTop = 200;

                            // The first non-primary screen, when there is one, replaces the
                            // default size and offset, which are otherwise derived from the
                            // primary screen minus 400 by 200 pixels.
                            var customerScreen = Screen.AllScreens.FirstOrDefault(x => !x.Primary);
                            if (customerScreen != null)
                            {
                                customerWidth = customerScreen.Bounds.Width;
                                customerHeight = customerScreen.Bounds.Height;
                                windowLeft = customerScreen.Bounds.Left;
                                windowTop = customerScreen.Bounds.Top;
                            }
                            break;
                        }
                    case "Test":
                        {
                            // Creates a PartnerSettings root and a CashDrawer element when they
                            // are missing, so the lookups below always have an element to read
                            // from. The same preparation is repeated in each print command further
                            // down.
                            var settingsrootelement = settings.Root;
                            if(settingsrootelement == null)
                            {
                                settings.Add(new XElement("PartnerSettings"));
                                settingsrootelement = settings.Root;
                            }
                            if (settingsrootelement.Element("CashDrawer") == null)
                            {
                                settingsrootelement.Add(new XElement("CashDrawer"));
                            }
                            var settingselement = settingsrootelement.Element("CashDrawer");
                            // Printer name, paper name and paper size come from the CashDrawer
                            // settings, each with an empty default. When a size text fails to
                            // parse, int.TryParse leaves it at 0.
                            var bonPrinterName = Functions.TryGetAddElementValue(settingselement, "CashDrawerPrinterID", "");
                            var bonPrinterPaperName = Functions.TryGetAddElementValue(settingselement, "CashDrawerPrinterPaperName", "");
                            int.TryParse(Functions.TryGetAddElementValue(settingselement, "CashDrawerPrinterPaperWidth", ""), out int settingPaperWidth);
                            int.TryParse(Functions.TryGetAddElementValue(settingselement, "CashDrawerPrinterPaperHeight", ""), out int settingPaperHeight);
                            // Prints a payment bon through printBon_Print without setting any of
                            // the payment fields that PrintPayment fills in.
                            var printDocument = new MyPrintClass();
                            printDocument.PrintPage += new PrintPageEventHandler(printBon_Print);
                            printDocument.PrinterSettings.PrinterName = bonPrinterName;
                            // A custom paper size is applied only when both dimensions are
                            // positive; otherwise the printer's default paper is kept. PaperSize
                            // takes its width and height in hundredths of an inch.
                            if (settingPaperWidth > 0 && settingPaperHeight > 0)
                            {
                                printDocument.PrinterSettings.DefaultPageSettings.PaperSize = new PaperSize(bonPrinterPaperName, settingPaperWidth, settingPaperHeight);
                            }
                            printDocument.Print();
                            break;
                        }

                    // These two are connectivity probes. Each question form gets its own distinct
                    // answer, so a reply can be matched to the probe that was sent.
                    case "IsShellConnected?":
                        {
                            SendMessageToVO("ShellIsConnected!");
                            break;
                        }
                    case "IsShellConnected??":
                        {
                            SendMessageToVO("ShellIsConnected!!");
                            break;
                        }
                    case "BalieActief":
                        {
                            balieActief = true;
                            break;
                        }
                    case "UpdateCurrent":
                        {
                            // Runs the update check with an empty current version and reports
                            // completion. It then starts the launcher from the startup folder with
                            // "-noBrowser" and exits this process.
                            CheckUpdateShell("");
                            SendMessageToVO("UpdateCurrentFinished");
                            Process.Start(Application.StartupPath + "\\PelriDor.exe", "-noBrowser");
                            allowClose = true;
                            Application.Exit();
                            break;
                        }
                    case "UpdateForced":
                        {
                            // Before a forced update, every scanner is stopped and the scanner
                            // manager disposed. Licenses are then released and the thread waits
                            // one second, which gives the devices time to let go before the
                            // launcher starts and this process exits.
                            if (scannerMan != null)
                            {
                                foreach (var scanner in scannerMan.Scanners)
                                {
                                    scanner.StopCapturing();
                                }
                                scannerMan.Dispose();
                            }
                            VingerscanUtils.ReleaseLicenses(licensesMain);
                            Thread.Sleep(1000);
                            SendMessageToVO("UpdateCurrentFinished");
                            Process.Start(Application.StartupPath + "\\PelriDor.exe", "-noBrowser");
                            allowClose = true;
                            Application.Exit();
                            break;
                        }
                    case "StartGood":    
                        {
                            // Same restart sequence as UpdateCurrent, but the update check is told
                            // which version type to use. The launcher is started without
                            // "-noBrowser", and no completion message is sent.
                            CheckUpdateShell("", VersionType.Good);
                            Process.Start(Application.StartupPath + "\\PelriDor.exe");
                            allowClose = true;
                            Application.Exit();
                            break;
                        }
                    case "StartTest":
                        {
                            CheckUpdateShell("", VersionType.Test);
                            Process.Start(Application.StartupPath + "\\PelriDor.exe");
                            allowClose = true;
                            Application.Exit();
                            break;
                        }    
                    case "GetShellVariables":
                        {
                            // Collects the shell state into an ExpandoObject, which Json.NET
                            // serializes as a flat JSON object whose keys are the names set below.
                            // The result is sent as "ShellVariables:" followed by that JSON.
                            IDictionary<string, object> dynObject = new ExpandoObject();
                            OpenSettings();
                            dynObject["shellIsConnected"] = true;
                            // cashDrawerConnected is true only when CashDrawerPresent reads
                            // exactly "YES". A missing CashDrawer element gives false.
                            if (settings.Root.Element("CashDrawer") != null) dynObject["cashDrawerConnected"] = Functions.GetElementValue(settings.Root.Element("CashDrawer"), "CashDrawerPresent") == "YES";
                            else dynObject["cashDrawerConnected"] = false;

                            var pinConnected = false;
                            // The pin timeout is sent in milliseconds and defaults to 10000. A
                            // TimeOut setting of "15" becomes 15000. Text that does not parse
                            // falls back to 10000, because decimal.TryParse leaves 0 in the
                            // variable on failure.
                            var pinTimeOut = 1000m * 10;
                            if (settings.Root.Elements("Pin").FirstOrDefault() != null) 
                            {
                                XElement elementPinPresent = settings.Root.Element("Pin").Element("Present");
                                // pinConnected is true only for the exact text "TRUE". Any other
                                // value, including "true", counts as not connected.
                                if (elementPinPresent != null) pinConnected = elementPinPresent.Value == "TRUE";

                                XElement elementPinTimeout = settings.Root.Element("Pin").Element("TimeOut");
                                if (elementPinTimeout != null) { 
                                    if(decimal.TryParse(elementPinTimeout.Value, out pinTimeOut))
                                    {
                                        pinTimeOut = pinTimeOut * 1000;
                                    }
                                    else
                                    {
                                        pinTimeOut = 1000m * 10;
                                    }
                                }
                            }
                            dynObject["pinConnected"] = pinConnected;
                            dynObject["pinTimeOut"] = pinTimeOut;

                            dynObject["balieactief"] = balieActief;
                            dynObject["fingerscanPresent"] = checkFingerPresent();
                            dynObject["cardreaderPresent"] = checkCardReaderPresent();
                            dynObject["tourniquetPresent"] = checkTourniquetPresent();

                            // A draft printer counts as present when draftPrinterName returns a
                            // non-empty name.
                            dynObject["draftPrinterPresent"] = !string.IsNullOrEmpty(draftPrinterName());
                            dynObject["cardreaderText"] = cardreaderText;
                            dynObject["versionShell"] = Application.ProductVersion;
                            dynObject["versionShellExpected"] = Functions.getNewestVersionNr();

                            // The first layout's button flag comes from the "Magneetkaart"
                            // element. bool.TryParse accepts "true" or "false" in any letter case;
                            // any other text, or a missing element, gives false.
                            var showMagneetkaart = false;
                            var elementMagneetkaart = settings.Root.Elements("Magneetkaart").FirstOrDefault();
                            if(elementMagneetkaart != null)
                            {
                                if(!bool.TryParse(Functions.GetElementValue(elementMagneetkaart, "ShowButton"), out showMagneetkaart))
                                {
                                    showMagneetkaart = false;
                                }
                            }
                            dynObject["showMagneetkaart"] = showMagneetkaart;
                            dynObject["screen1width"] = Screen.PrimaryScreen.Bounds.Width;
                            dynObject["screen1height"] = Screen.PrimaryScreen.Bounds.Height;
                            // With more than one screen, the first non-primary screen supplies the
                            // screen2 size. With a single screen the primary size is repeated, so
                            // the screen2 keys are always present.
                            if(Screen.AllScreens.Count() > 1)
                            {
                                var screen2 = Screen.AllScreens.First(x => !x.Primary).Bounds;
                                dynObject["screen2width"] = screen2.Width;
                                dynObject["screen2height"] = screen2.Height;
                            }
                            else
                            {
                                dynObject["screen2width"] = Screen.PrimaryScreen.Bounds.Width;
                                dynObject["screen2height"] = Screen.PrimaryScreen.Bounds.Height;
                            }
                            
                            // The scanner-present flag is true when WIAScanner.GetDevices returns
                            // at least one entry.
                            dynObject["scannersPresent"] = LorsaVex.Shell.Classes.WIAScanner.GetDevices().Count() > 0;

                            var layoutCount = layoutcount();
                            dynObject["layoutCount"] = layoutCount;
                            // The per-layout list is only added when there is more than one
                            // layout. Entry 1 reuses the "Magneetkaart" result; entry i, for i of
                            // 2 or more, reads "Magneetkaart{i}". For example, three layouts give
                            // flags from Magneetkaart, Magneetkaart2 and Magneetkaart3, in that
                            // order.
                            if (layoutCount > 1)
                            {
                                var showMagneetkaarten = new List<bool>();
                                for (var i = 1; i <= layoutCount; i++)
                                {
                                    if (i > 1)
                                    {
                                        // The flag is reset before each lookup so that a missing
                                        // element yields false, instead of carrying over the
                                        // previous layout's value.
                                        showMagneetkaart = false;
                                        elementMagneetkaart = settings.Root.Elements(string.Format("Magneetkaart{0}", i)).FirstOrDefault();
                                        if (elementMagneetkaart != null)
                                        {
                                            if (!bool.TryParse(Functions.GetElementValue(elementMagneetkaart, "ShowButton"), out showMagneetkaart))
                                            {
                                                showMagneetkaart = false;
                                            }
                                        }
                                    }
                                    showMagneetkaarten.Add(showMagneetkaart);
                                }
                                dynObject["showMagneetkaarten"] = showMagneetkaarten;
                            }

                            var jsonVariables = Newtonsoft.Json.JsonConvert.SerializeObject(dynObject);
                            SendMessageToVO("ShellVariables:" + jsonVariables);
                            break;
                        }
                    case "StartQReader":
                        {
                            StartQReader();
                            break;
                        }
                    case "Shell_Reload_Fingers":
                        {
                            LoadFingers();
                            break;
                        }

                    // Handles commands that carry a parameter after a fixed prefix. The prefixes
                    // are tested in order with ordinal, case-sensitive matching, and the first
                    // match wins. The number passed to Substring is the prefix length, so the
                    // remainder of the message is the parameter.
                    default:
                        {
                            if (message.StartsWith("token:", StringComparison.Ordinal))
                            {
                                // The rest of the message after "token:" (6 characters) becomes
                                // the token that is later passed to the web client in
                                // RemoveFinger.
                                token = message.Substring(6);
                            }
                            else if (message.StartsWith("lorsaVexKey", StringComparison.Ordinal))
                            {
                                lorsaVexKey = message.Substring(11);
                            }
                            else if (message.StartsWith("CheckUpdateShell", StringComparison.Ordinal))
                            {
                                // Everything after "CheckUpdateShell" (16 characters) is passed on
                                // as the current version number.
                                var currentVersionNr = message.Substring(16);
                                CheckUpdateShell(currentVersionNr);
                            }
                            else if (message.StartsWith("CreatePhoto", StringComparison.Ordinal))
                            {
                                // An exact "CreatePhoto" is caught by the switch with an empty
                                // target; this branch handles it with a suffix, passing the suffix
                                // as the photo target.
                                var photoTarget = message.Substring(11);
                                createPhoto(photoTarget);
                            }
                            else if (message.StartsWith("Pin", StringComparison.Ordinal))
                            {
                                // The fourth character is a one-letter check code, and everything
                                // from the fifth character on is the amount. For example,
                                // "Pin1250" gives check "1" and amount "250". A message shorter
                                // than four characters makes Substring throw, and the outer catch
                                // handles it.
                                var checkPin = message.Substring(3, 1);
                                if (settings.Root == null)
                                {
                                    // Each guard that fails answers "PinReady" + check code + "-"
                                    // and returns. The guards are a missing root, a missing Pin
                                    // element, a missing Present element, a Present value other
                                    // than "TRUE", and a missing Comport element. Only when all of
                                    // them pass is the pin terminal called.
                                    SendMessageToVO("PinReady" + checkPin + "-");
                                    return;
                                }
                                if (settings.Root.Elements("Pin").FirstOrDefault() == null)
                                {
                                    SendMessageToVO("PinReady" + checkPin + "-");
                                    return;
                                };
                                var elementPinPresent = settings.Root.Element("Pin").Element("Present");
                                if (elementPinPresent == null)
                                {
                                    SendMessageToVO("PinReady" + checkPin + "-");
                                    return;
                                };
                                if (elementPinPresent.Value != "TRUE")
                                {
                                    SendMessageToVO("PinReady" + checkPin + "-");
                                    return;
                                };    
                                var elementPinComport = settings.Root.Element("Pin").Element("Comport");
                                if (elementPinComport == null)
                                {
                                    SendMessageToVO("PinReady" + checkPin + "-");
                                    return;
                                };
                                // The Comport element's text is used directly as the serial port
                                // name passed to Pin.
                                var portName = elementPinComport.Value;
                                var pinAmount = message.Substring(4);
                                Pin(checkPin, pinAmount, portName);
                                return;
                            } 
                            else if (message.StartsWith("GuidCustomer", StringComparison.Ordinal))
                            {
                                // new Guid throws on text that is not a valid GUID, and the outer
                                // catch takes it. When it succeeds, the stored fingers are
                                // reloaded for that customer.
                                customerGuid = new Guid(message.Substring(12));
                                LoadFingers();
                            }
                            else if (message.StartsWith("Customer", StringComparison.Ordinal))
                            {
                                // customerId changes only when the suffix parses as an integer.
                                // "Customer" with no number, or with other text, leaves the
                                // previous id in place.
                                var customerIdStr = message.Substring(8);
                                var tempCustomerId = -1;
                                if (int.TryParse(customerIdStr, out tempCustomerId))
                                {
                                    customerId = tempCustomerId;
                                }
                            }
                            else if (message.StartsWith("OpenPortalCustomer", StringComparison.Ordinal))
                            {
                                // If a customer-screen browser process exists and is still
                                // running, the command is ignored, so only one customer window is
                                // open at a time.
                                if (customerScreenProcess != null)
                                {
                                    if (!customerScreenProcess.HasExited)
                                    {
                                        return;
                                    }
                                }
                                // The payload is "path" or "path|window", where window is a
                                // 1-based monitor number that defaults to 2. For example, "abc|3"
                                // opens path "abc" and moves the window to monitor index 2. A
                                // non-numeric window part makes int.TryParse leave 0, so −1 is
                                // passed on.
                                var customerWindow = 2;
                                var tempUrl = message.Substring(18);
                                var delimiterPIndex = tempUrl.IndexOf("|");
                                if (delimiterPIndex >= 0)
                                {
                                    int.TryParse(tempUrl.Substring(delimiterPIndex + 1), out customerWindow);
                                    tempUrl = tempUrl.Substring(0, delimiterPIndex);
                                }
                                var url = Functions.url_VO + "/app/portal-customer/" + tempUrl;
                                var browserProcess = new Process();
                                // Backslashes and double quotes in the URL are percent-encoded so
                                // they cannot end the quoted --app argument early. The browser is
                                // started in app mode and maximized.
                                browserProcess.StartInfo.Arguments = "--app=\"" + url.Replace("\\", "%5C").Replace("\"", "%22") + "\" --start-maximized";

                                var browserNotStarted = true;
                                if (browserNotStarted)
                                {
                                    try
                                    {
                                        // The browser path is looked up once through
                                        // Functions.getProcessFilename and then kept in
                                        // processFilename for later starts. startedBrowser records
                                        // the process name that is searched for after the start.
                                        if (string.IsNullOrWhiteSpace(processFilename))
                                        {
                                            startedBrowser = "chrome";
                                            processFilename = Functions.getProcessFilename();
                                        }
                                        browserProcess.StartInfo.FileName = processFilename;
                                        browserProcess.Start();
                                        browserNotStarted = false;
                                    }
                                    catch (Exception)
                                    {
                                        //continue
                                    }
                                }

                                // If the first start throws, the plain "chrome.exe" name is tried
                                // next, and after that "msedge.exe". Each successful attempt
                                // updates startedBrowser and processFilename so that the process
                                // search below uses the right name.
                                if (browserNotStarted)
                                {
                                    try
                                    {
                                        startedBrowser = "chrome";
                                        processFilename = "chrome.exe";
                                        browserProcess.StartInfo.FileName = processFilename;
                                        browserProcess.Start();
                                        browserNotStarted = false;
                                    }
                                    catch (Exception)
                                    {
                                        //continue
                                    }
                                }


                                if (browserNotStarted)
                                {
                                    try
                                    {
                                        startedBrowser = "msedge";
                                        processFilename = "msedge.exe";
                                        browserProcess.StartInfo.FileName = processFilename;
                                        browserProcess.Start();
                                        browserNotStarted = false;
                                    }
                                    catch (Exception)
                                    {
                                        //continue
                                    }
                                }

                                // When no browser could be started, a message box is shown and the
                                // application exits instead of continuing without a customer
                                // screen.
                                if (browserNotStarted)
                                {
                                    MessageBox.Show("LorsaVex met hardware kan geen geschikte browser vinden om op te starten");
                                    allowClose = true;
                                    Application.Exit();
                                    return;
                                }

                                // Polls until the started process reports a native handle. It then
                                // waits one second so the browser has time to create its windows
                                // before they are searched.
                                while (browserProcess.Handle == IntPtr.Zero)
                                {
                                    browserProcess.Refresh();
                                }
                                Thread.Sleep(1000);

                                // Among the processes with the started browser's name, those
                                // without a main window and the one held in chrome are skipped.
                                // The last remaining match becomes customerScreenProcess.
                                var chromeProcesses = Process.GetProcessesByName(startedBrowser);
                                foreach (var chromeProcess in chromeProcesses)
                                {
                                    if (chromeProcess.MainWindowHandle == IntPtr.Zero || (chrome != null && chromeProcess.Id == chrome.Id))
                                    {
                                        continue;
                                    }
                                    customerScreenProcess = chromeProcess;
                                }
                                if (customerScreenProcess != null)
                                {
                                    // Moves the customer window to the 0-based monitor index, one
                                    // less than the number given in the message.
                                    MoveWindowToMonitor(customerScreenProcess.MainWindowHandle, customerWindow - 1);
                                }
                            }

                            else if (message.StartsWith("RemoveFinger", StringComparison.Ordinal))
                            {
                                // The member id is the number after "RemoveFinger" (12
                                // characters). Text that is not a number makes Convert.ToInt32
                                // throw, and the outer catch handles it.
                                memberId = Convert.ToInt32(message.Substring(12));
                                var webClient = new LorsaVex.Shell.Classes.myWebClient(token);
                                var data = new d<int>(memberId);
                                // Posts the serialized member id as JSON to the Fingers/Remove
                                // endpoint, authorized with the stored token. The response text is
                                // then parsed dynamically.
                                var stringResult = webClient.UploadJson(Functions.apiUrl + "vo/Fingers/Remove", JsonConvert.SerializeObject(data));
                                dynamic result = JsonConvert.DeserializeObject(stringResult);
                                // When result is "ok", the fingerData string in the response
                                // replaces the local finger list. Any other result leaves an empty
                                // list rather than the old data.
                                if (Convert.ToString(result["result"] + "") == "ok")
                                {
                                    myFingers = JsonConvert.DeserializeObject<List<fingerscanClass>>(Convert.ToString(result["fingerData"] + ""));
                                }
                                else
                                {
                                    myFingers = new List<fingerscanClass>();
                                }
                            }
                            else if (message.StartsWith("ScanFinger", StringComparison.Ordinal))
                            {
                                memberId = Convert.ToInt32(message.Substring(10));
                                // Builds the list of fingerprint scanners to offer. It keeps
                                // Reader elements whose Type is "Vinger" and whose
                                // ControleToekennen is "1", and takes each one's Vingerscanner
                                // value. A reader that lacks one of these child elements throws a
                                // NullReferenceException, which goes to the outer catch.
                                var readersVinger = settings.Element("PartnerSettings").Element("Readers").Elements("Reader").Where(reader => reader.Element("Type").Value == "Vinger").Where(reader => reader.Element("ControleToekennen").Value == "1").Select(reader => reader.Element("Vingerscanner").Value).ToList();
                                // Both flags are set before the modal dialog opens. scanFinger is
                                // cleared once the dialog has returned.
                                scanFinger = true;
                                NewFingerscan = true;
                                autoDetectComForm = new AutoDetectComForm(false, true, readersVinger);
                                autoDetectComForm.StartPosition = FormStartPosition.Manual;
                                int x = (Screen.PrimaryScreen.Bounds.Width - autoDetectComForm.Width) / 2;
                                int y = (Screen.PrimaryScreen.Bounds.Height - autoDetectComForm.Height)/4;
                                autoDetectComForm.Location = new Point(x, y);
                                autoDetectComForm.TopMost = true;
                                autoDetectComForm.ShowDialog(this.Owner);
                                if (scanFinger)
                                {
                                    scanFinger = false;
                                }
                                autoDetectComForm.Dispose();
                                autoDetectComForm = null;
                            }
                            else if (message.StartsWith("ShowSettingsReaders", StringComparison.Ordinal))
                            {
                                var OnlyCom = true;
                                // The suffix after "ShowSettingsReaders" (19 characters) selects
                                // the mode. "1" or no suffix gives true; any other suffix gives
                                // false.
                                if (message.Length > 19) OnlyCom = message.Substring(19) == "1";
                                showSettingsReader(OnlyCom);
                            }
                            else if (message.StartsWith("ShowSettingsMagneetkaartprinter", StringComparison.Ordinal))
                            {
                                var frm = new Forms_Settings.SettingsPrintMagneetkaartForm();
                                frm.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                                int x = (Screen.PrimaryScreen.Bounds.Width - frm.Width) / 2;
                                int y = (Screen.PrimaryScreen.Bounds.Height - frm.Height) / 4;
                                frm.Location = new Point(x, y);
                                frm.TopMost = true;

                                // The dialog must be shown on the UI thread. When the message
                                // arrives on another thread, showing and disposing are marshalled
                                // together through Invoke.
                                if (this.InvokeRequired)
                                {
                                    this.Invoke(new Action(() => { frm.ShowDialog(); frm.Dispose(); }));
                                }
                                else
                                {
                                    frm.ShowDialog();
                                    frm.Dispose();
                                }

                            }
                            else if (message.StartsWith("VO_Login", StringComparison.Ordinal))
                            {
                                // The text after "VO_Login" (8 characters) is passed on unchanged
                                // as the login payload.
                                VO_Login(message.Substring(8));
                            }
                            else if (message.StartsWith("VO_RegisterCard", StringComparison.Ordinal))
                            {
                                // The text after "VO_RegisterCard" (15 characters) is passed on
                                // unchanged.
                                VO_RegisterCard(message.Substring(15));
                            }
                            else if (message.StartsWith("CashdrawerOpen", StringComparison.Ordinal))
                            {
                                // A bare "CashdrawerOpen" is handled by the switch, so this branch
                                // only sees messages with a suffix. With a suffix, the drawer
                                // opens only when CashDrawerOpenByPayment is "YES"; its default is
                                // "NO".
                                var cashdrawerOpenByPayment = true;
                                if(message.Length > 14)
                                {
                                    var settingsrootelement = settings.Root;
                                    if (settingsrootelement == null)
                                    {
                                        settings.Add(new XElement("PartnerSettings"));
                                        settingsrootelement = settings.Root;
                                    }
                                    if (settingsrootelement.Element("CashDrawer") == null)
                                    {
                                        settingsrootelement.Add(new XElement("CashDrawer"));
                                    }
                                    var settingselement = settingsrootelement.Element("CashDrawer");
                                    cashdrawerOpenByPayment = Functions.TryGetAddElementValue(settingselement, "CashDrawerOpenByPayment", "NO") == "YES";
                                }
                                if(cashdrawerOpenByPayment)
                                {
                                    try
                                    {
                                        Functions.CashDrawerOpen(settings);                                        
                                    }
                                    catch(Exception ex)
                                    {
                                        // Errors are sent back as a voMessage of type "error",
                                        // serialized to JSON after the "voMessage:" prefix.
                                        SendMessageToVO("voMessage:" + Newtonsoft.Json.JsonConvert.SerializeObject(new voMessage(ex.Message, "error")));
                                    }
                                }
                            }
                            else if (message.StartsWith("PrintPayment", StringComparison.Ordinal))
                            {
                                // The payload after "PrintPayment" (12 characters) is a JSON
                                // object whose properties are read dynamically. Appending "" turns
                                // each text property into a string, and a missing one into an
                                // empty string.
                                string jsonString = message.Substring(12);
                                dynamic jsonParams = Newtonsoft.Json.Linq.JObject.Parse(jsonString);
                                var settingsrootelement = settings.Root;
                                if(settingsrootelement == null)
                                {
                                    settings.Add(new XElement("PartnerSettings"));
                                    settingsrootelement = settings.Root;
                                }
                                if (settingsrootelement.Element("CashDrawer") == null)
                                {
                                    settingsrootelement.Add(new XElement("CashDrawer"));
                                }
                                var settingselement = settingsrootelement.Element("CashDrawer");
                                var bonPrinterName = Functions.TryGetAddElementValue(settingselement, "CashDrawerPrinterID", "");
                                var bonPrinterPaperName = Functions.TryGetAddElementValue(settingselement, "CashDrawerPrinterPaperName", "");
                                int.TryParse(Functions.TryGetAddElementValue(settingselement, "CashDrawerPrinterPaperWidth", ""), out int settingPaperWidth);
                                int.TryParse(Functions.TryGetAddElementValue(settingselement, "CashDrawerPrinterPaperHeight", ""), out int settingPaperHeight);
                                var printDocument = new MyPrintClass();
                                printDocument.LicenseName = jsonParams.LicenseName + "";
                                printDocument.LicenseAddress = jsonParams.LicenseAddress + "";
                                printDocument.LicenseZip = jsonParams.LicenseZip + "";
                                printDocument.LicensePlace = jsonParams.LicensePlace + "";
                                // Amount, date and tax are converted with explicit casts from the
                                // JSON values rather than by appending "".
                                printDocument.PaymentAmount = (decimal)jsonParams.PaymentAmount;
                                printDocument.PaymentDate = (DateTime)jsonParams.PaymentDate;
                                printDocument.PaymentDescription = jsonParams.PaymentDescription + "";
                                printDocument.Tax = (decimal)jsonParams.PaymentTax;
                                printDocument.MemberName = jsonParams.MemberName + "";
                                printDocument.PrintPage += new PrintPageEventHandler(printBon_Print);
                                printDocument.PrinterSettings.PrinterName = bonPrinterName;
                                if (settingPaperWidth > 0 && settingPaperHeight > 0)
                                {
                                    printDocument.PrinterSettings.DefaultPageSettings.PaperSize = new PaperSize(bonPrinterPaperName, settingPaperWidth, settingPaperHeight);
                                }
                                printDocument.Print();
                            }
                            else if (message.StartsWith("PrintCashregisterTicket", StringComparison.Ordinal))
                            {
                                // The payload after "PrintCashregisterTicket" (23 characters) is a
                                // JSON object. Its fields are read through Functions.GetValue with
                                // the target type.
                                string jsonString = message.Substring(23);
                                JObject json = null;
                                json = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(jsonString);
                                // Settings are reopened before the printer name is read, so a
                                // printer chosen in the settings screen takes effect without
                                // restarting.
                                OpenSettings();
                                var settingsrootelement = settings.Root;
                                if (settingsrootelement == null)
                                {
                                    settings.Add(new XElement("PartnerSettings"));
                                    settingsrootelement = settings.Root;
                                }
                                if (settingsrootelement.Element("CashDrawer") == null)
                                {
                                    settingsrootelement.Add(new XElement("CashDrawer"));
                                }
                                var settingselement = settingsrootelement.Element("CashDrawer");
                                var bonPrinterName = Functions.TryGetAddElementValue(settingselement, "CashDrawerPrinterID", "");
                                // When no receipt printer is configured, an info voMessage asks
                                // the user to choose one, and nothing is printed.
                                if(bonPrinterName == "")
                                {
                                    SendMessageToVO("voMessage:" + Newtonsoft.Json.JsonConvert.SerializeObject(new voMessage("U heeft nog geen bonprinter geselecteerd. Doe dit bij instellingen -> Kassalade", "info")));
                                }
                                else
                                {
                                    var bonPrinterPaperName = Functions.TryGetAddElementValue(settingselement, "CashDrawerPrinterPaperName", "");
                                    int.TryParse(Functions.TryGetAddElementValue(settingselement, "CashDrawerPrinterPaperWidth", ""), out int settingPaperWidth);
                                    int.TryParse(Functions.TryGetAddElementValue(settingselement, "CashDrawerPrinterPaperHeight", ""), out int settingPaperHeight);
                                    var printDocument = new CashRegisterTicketClass();
                                    printDocument.LicenseName = Functions.GetValue<string>(json, "LicenseName");
                                    printDocument.LicenseAddress = Functions.GetValue<string>(json, "LicenseAddress");
                                    printDocument.LicenseZip = Functions.GetValue<string>(json, "LicenseZip");
                                    printDocument.LicensePlace = Functions.GetValue<string>(json, "LicensePlace");
                                    printDocument.PaymentDate = Functions.GetValue<DateTime>(json, "PaymentDate");
                                    printDocument.MemberName = Functions.GetValue<string>(json, "MemberName");
                                    printDocument.Articles = new List<CashRegisterTicketArticleClass>();
                                    // Each element of the Articles array becomes one ticket line
                                    // with amount, count, description and tax, kept in array
                                    // order.
                                    var jarticles = json.GetValue("Articles");
                                    foreach (JObject jarticle in jarticles)
                                    {
                                        var article = new CashRegisterTicketArticleClass();
                                        article.Amount = Functions.GetValue<decimal>(jarticle, "Amount");
                                        article.ArticleCount = Functions.GetValue<int>(jarticle, "ArticleCount");
                                        article.Description = Functions.GetValue<string>(jarticle, "Description");
                                        article.Tax = Functions.GetValue<decimal>(jarticle, "Tax");
                                        printDocument.Articles.Add(article);
                                    }
                                    // The ticket data is attached to a separate print document,
                                    // and printKassaBon_Print draws the page from it.
                                    CashRegisterTicketClassDocument printDocument1 = new CashRegisterTicketClassDocument();
                                    printDocument1.CashRegisterTicketClass = printDocument;
                                    printDocument1.PrintPage += new PrintPageEventHandler(printKassaBon_Print);
                                    printDocument1.PrinterSettings.PrinterName = bonPrinterName;
                                    if (settingPaperWidth > 0 && settingPaperHeight > 0)
                                    {
                                        printDocument1.PrinterSettings.DefaultPageSettings.PaperSize = new PaperSize(bonPrinterPaperName, settingPaperWidth, settingPaperHeight);
                                    }
                                    printDocument1.Print();
                                }
                            }
                            else if (message.StartsWith("PrintLessonTicket", StringComparison.Ordinal))
                            {
                                // The payload after "PrintLessonTicket" (17 characters) is read
                                // dynamically, in the same way as PrintPayment.
                                string jsonString = message.Substring(17);
                                dynamic json = Newtonsoft.Json.Linq.JObject.Parse(jsonString);
                                var settingsrootelement = settings.Root;
                                if (settingsrootelement == null)
                                {
                                    settings.Add(new XElement("PartnerSettings"));
                                    settingsrootelement = settings.Root;
                                }
                                if (settingsrootelement.Element("CashDrawer") == null)
                                {
                                    settingsrootelement.Add(new XElement("CashDrawer"));
                                }
                                var settingselement = settingsrootelement.Element("CashDrawer");
                                var bonPrinterName = Functions.TryGetAddElementValue(settingselement, "CashDrawerPrinterID", "");
                                var bonPrinterPaperName = Functions.TryGetAddElementValue(settingselement, "CashDrawerPrinterPaperName", "");
                                int.TryParse(Functions.TryGetAddElementValue(settingselement, "CashDrawerPrinterPaperWidth", ""), out int settingPaperWidth);
                                int.TryParse(Functions.TryGetAddElementValue(settingselement, "CashDrawerPrinterPaperHeight", ""), out int settingPaperHeight);
                                var printDocument = new LessonTicketClass();
                                printDocument.Facilityname = json.Facilityname + "";
                                // The entry date is formatted as a two-digit day, the full month
                                // name and a four-digit year, using the current culture's month
                                // names.
                                printDocument.EnterDate = ((DateTime)json.EnterDate).ToString("dd MMMM yyyy") ?? "";
                                printDocument.FullName = json.FullName + "";
                                printDocument.ExtraText = json.ExtraText + "";
                                printDocument.PrintPage += new PrintPageEventHandler(printLessonTicket_Print);
                                printDocument.PrinterSettings.PrinterName = bonPrinterName;
                                if (settingPaperWidth > 0 && settingPaperHeight > 0)
                                {
                                    printDocument.PrinterSettings.DefaultPageSettings.PaperSize = new PaperSize(bonPrinterPaperName, settingPaperWidth, settingPaperHeight);
                                }
                                printDocument.Print();
                            }
                            else if (message.StartsWith("PrintBon", StringComparison.Ordinal))
                            {
                                // The payload after "PrintBon" (8 characters) is a JSON array, and
                                // each element becomes one printed line in array order. The bold
                                // list is created empty, and no custom paper size is applied here.
                                string jsonString = message.Substring(8);
                                JArray json = null;
                                json = Newtonsoft.Json.JsonConvert.DeserializeObject<JArray>(jsonString);
                                OpenSettings();
                                var settingsrootelement = settings.Root;
                                if (settingsrootelement == null)
                                {
                                    settings.Add(new XElement("PartnerSettings"));
                                    settingsrootelement = settings.Root;
                                }
                                if (settingsrootelement.Element("CashDrawer") == null)
                                {
                                    settingsrootelement.Add(new XElement("CashDrawer"));
                                }
                                var settingselement = settingsrootelement.Element("CashDrawer");
                                var bonPrinterName = Functions.TryGetAddElementValue(settingselement, "CashDrawerPrinterID", "");
                                if(bonPrinterName == "")
                                {
                                    // For a missing printer this command shows a local message
                                    // box, whereas the ticket commands send a voMessage instead.
                                    this.message("U heeft nog geen bonprinter geselecteerd. Doe dit bij instellingen -> Kassalade", "LorsaVex", MessageBoxButtons.OK);
                                }
                                else
                                {
                                    var printDocument = new PrintClass();
                                    printDocument.printLines = new List<string>();
                                    printDocument.printBold = new List<bool>();
                                    foreach (JToken jline in json)
                                    {
                                        printDocument.printLines.Add(jline + "");
                                    }
                                    printDocument.PrintPage += new PrintPageEventHandler(printGeneriek);
                                    printDocument.PrinterSettings.PrinterName = bonPrinterName;
                                    printDocument.Print();
                                }
                            }
                            else if (message.StartsWith("PrintCashregisterUitslag", StringComparison.Ordinal))
                            {
                                // The payload after "PrintCashregisterUitslag" (24 characters)
                                // fills the same ticket class, but with a date range and a total
                                // instead of articles. printKassaUitslagBon draws the page.
                                string jsonString = message.Substring(24);
                                JObject json = null;
                                json = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(jsonString);
                                OpenSettings();
                                var settingsrootelement = settings.Root;
                                if (settingsrootelement == null)
                                {
                                    settings.Add(new XElement("PartnerSettings"));
                                    settingsrootelement = settings.Root;
                                }
                                if (settingsrootelement.Element("CashDrawer") == null)
                                {
                                    settingsrootelement.Add(new XElement("CashDrawer"));
                                }
                                var settingselement = settingsrootelement.Element("CashDrawer");
                                var bonPrinterName = Functions.TryGetAddElementValue(settingselement, "CashDrawerPrinterID", "");
                                if (bonPrinterName == "")
                                {
                                    SendMessageToVO("voMessage:" + Newtonsoft.Json.JsonConvert.SerializeObject(new voMessage("U heeft nog geen bonprinter geselecteerd. Doe dit bij instellingen -> Kassalade", "info")));
                                }
                                else
                                {
                                    var bonPrinterPaperName = Functions.TryGetAddElementValue(settingselement, "CashDrawerPrinterPaperName", "");
                                    int.TryParse(Functions.TryGetAddElementValue(settingselement, "CashDrawerPrinterPaperWidth", ""), out int settingPaperWidth);
                                    int.TryParse(Functions.TryGetAddElementValue(settingselement, "CashDrawerPrinterPaperHeight", ""), out int settingPaperHeight);
                                    var printDocument = new CashRegisterTicketClass();
                                    printDocument.LicenseName = Functions.GetValue<string>(json, "LicenseName");
                                    printDocument.LicenseAddress = Functions.GetValue<string>(json, "LicenseAddress");
                                    printDocument.LicenseZip = Functions.GetValue<string>(json, "LicenseZip");
                                    printDocument.LicensePlace = Functions.GetValue<string>(json, "LicensePlace");
                                    printDocument.PaymentDate = Functions.GetValue<DateTime>(json, "PaymentDate");
                                    printDocument.datumVan = Functions.GetValue<DateTime>(json, "DateFrom");
                                    printDocument.datumTot = Functions.GetValue<DateTime>(json, "DateUntil");
                                    printDocument.totaal = Functions.GetValue<decimal>(json, "Total");
                                    CashRegisterTicketClassDocument printDocument1 = new CashRegisterTicketClassDocument();
                                    printDocument1.CashRegisterTicketClass = printDocument;
                                    printDocument1.PrintPage += new PrintPageEventHandler(printKassaUitslagBon);
                                    printDocument1.PrinterSettings.PrinterName = bonPrinterName;
                                    if (settingPaperWidth > 0 && settingPaperHeight > 0)
                                    {
                                        printDocument1.PrinterSettings.DefaultPageSettings.PaperSize = new PaperSize(bonPrinterPaperName, settingPaperWidth, settingPaperHeight);
                                    }
                                    printDocument1.Print();
                                }
                            }
                            else if (message.StartsWith("LogIt", StringComparison.Ordinal))
                            {
                                // The text after "LogIt" (5 characters) is passed to LogIt
                                // unchanged.
                                LogIt(message.Substring(5));
                            }
                            else if (message.StartsWith("PrintMagneticCard", StringComparison.Ordinal))
                            {
                                var layout = "";
                                // The payload is either a member GUID, or "layout<name>|<guid>".
                                // For example, "layout2|abc" gives layout "2" and GUID "abc". If
                                // "layout" has no "|" after it, IndexOf returns −1, Substring
                                // throws, and the outer catch handles it.
                                var memberGuid = message.Substring(17);
                                if (memberGuid.StartsWith("layout", StringComparison.Ordinal))
                                {
                                    var separator = memberGuid.IndexOf('|');
                                    layout = memberGuid.Substring(6, separator - 6);
                                    memberGuid = memberGuid.Substring(separator + 1);
                                }
                                printMagneetkaart(memberGuid, layout);
                            }
                            else if (message.StartsWith("scanAttachment", StringComparison.Ordinal))
                            {
                                // The number after "scanAttachment" (14 characters) is passed to
                                // scanAttachment. Text that is not a number throws inside
                                // Convert.ToInt32, and the outer catch handles it.
                                scanAttachment(Convert.ToInt32(message.Substring(14)));
                            }
                            break;
                        }
                }
                
                
            }
            catch (Exception exc)
            {
                // Exceptions from any command end up here, along with the full message text, so
                // the failing command can be identified.
                handleException(exc, "messageReceived(" + message + ")");
            }
        }
    }
}  
