/*
 * Shows the device and settings dialogs, each placed centred across and a quarter of the way down
 * the primary screen. After the device dialog closes, settings are reloaded. A serial-port
 * tourniquet is driven through openQueue. TourniquetOpen opens the port of the head entry and
 * starts timerTourniquet for the signal length. That timer's tick closes the port, drops the head
 * and starts the next entry. When an entry sets CheckOpen, tourniquetIsOpen blocks further opens
 * until timerCheckOpen can reopen the port. The file also scans the XML settings for configured
 * readers and tourniquets, formats amounts, and releases scanners and licences when the form
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using Neurotec.DeviceManager;
using Newtonsoft.Json;
using LorsaVex.Shell.Classes;
using LorsaVex.Shell.Forms_Settings;

using Timer = System.Timers.Timer;

namespace LorsaVex.Shell
{
    public partial class MainForm : Form
    {
        #region

        /// <summary>
        /// Opens the device settings dialog modally, owned by this form; showTourniquet is passed
        /// on to it before it is shown. The dialog is kept in settingsDevicesForm so finger events
        /// can be forwarded to it while it is open. It is cleaned up in SettingsClosed rather than
        /// here.
        /// </summary>
        private void showSettingsReader(bool showTourniquet)
        {
            try
            {
                allowVisible            = true;
                // ClearSettings runs before the new dialog exists, so the dialog starts from
                // cleared state.
                ClearSettings();
                settingsDevicesForm       =   new SettingsDevicesForm();
                settingsDevicesForm.Owner   =   this;
                // SettingsClosed is attached before showing, so a dialog that closes is always
                // disposed and followed by a settings reload.
                settingsDevicesForm.FormClosed += SettingsClosed;

                settingsDevicesForm.ShowTourniquet(showTourniquet);

                settingsDevicesForm.StartPosition = FormStartPosition.Manual;
                // X centres the form horizontally and Y puts it a quarter of the way down. For
                // example, a 1920x1080 screen and an 800x600 form give X = 560 and Y = 120.
                var formX = (Screen.PrimaryScreen.Bounds.Width - settingsDevicesForm.Width) / 2;
                var formY = (Screen.PrimaryScreen.Bounds.Height - settingsDevicesForm.Height) / 4;
                settingsDevicesForm.Location = new Point(formX,formY);
                settingsDevicesForm.TopMost = true;
                // ShowDialog must run on the UI thread, so a call from another thread is
                // marshalled with Invoke. Invoke blocks until the dialog closes.
                if (InvokeRequired)
                {
                    Invoke(new Action(() =>
                    {
                        settingsDevicesForm.ShowDialog(this);
                    }));
                }
                else
                {
                    settingsDevicesForm.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                handleException(ex, "showSettingsReader");
            }
        }

        /// <summary>
        /// Unsubscribes before disposing, so the handler cannot run twice for the same form.
        /// Nulling the field stops Vingerscanner_Finger_Placed from forwarding to a disposed
        /// dialog.
        /// </summary>
        private void SettingsClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                if (settingsDevicesForm != null)
                {
                    settingsDevicesForm.FormClosed -= SettingsClosed;
                    settingsDevicesForm.Dispose();
                    settingsDevicesForm = null;
                }
                
                // Reopens and reloads settings so the main form picks up whatever the dialog
                // changed.
                OpenSettings();
                LoadSettings();
            }
            catch (Exception ex)
            {
                handleException(ex, "SettingsClosed");
            }
        }

        /// <summary>
        /// Shows the general settings dialog modally with the same placement and threading as
        /// showSettingsReader, but with no owner. The dialog is disposed once ShowDialog returns,
        /// because a form shown with ShowDialog is only hidden when closed.
        /// </summary>
        private void showSettingsGeneral()
        {
            try
            {
                var settingsForm = new SettingsGeneral();

                settingsForm.StartPosition = FormStartPosition.Manual;
                var formX = (Screen.PrimaryScreen.Bounds.Width - settingsForm.Width) / 2;
                var formY = (Screen.PrimaryScreen.Bounds.Height - settingsForm.Height) / 4;
                settingsForm.Location = new Point(formX, formY);
                settingsForm.TopMost = true;
                if (InvokeRequired)
                {
                    Invoke(new Action(() =>
                    {
                        settingsForm.ShowDialog();
                        settingsForm.Dispose();
                    }));
                }
                else
                {
                    settingsForm.ShowDialog();
                    settingsForm.Dispose();
                }
            }
            catch (Exception ex)
            {
                handleException(ex, "showSettingsGeneral");
            }
        }

        /// <summary>
        /// Shows the tourniquet settings dialog modally with the shared placement and threading,
        /// then disposes it after it closes.
        /// </summary>
        private void showSettingsTourniquet()
        {
            try
            {
                var settingsForm = new SettingsTourniquetForm();

                settingsForm.StartPosition = FormStartPosition.Manual;
                var formX = (Screen.PrimaryScreen.Bounds.Width - settingsForm.Width) / 2;
                var formY = (Screen.PrimaryScreen.Bounds.Height - settingsForm.Height) / 4;
                settingsForm.Location = new Point(formX, formY);
                settingsForm.TopMost = true;
                if (InvokeRequired)
                {
                    Invoke(new Action(() =>
                    {
                        settingsForm.ShowDialog();
                        settingsForm.Dispose();
                    }));
                }
                else
                {
                    settingsForm.ShowDialog();
                    settingsForm.Dispose();
                }
            }
            catch (Exception ex)
            {
                handleException(ex, "showSettingsTourniquet");
            }
        }

        /// <summary>
        /// Shows the PIN settings dialog modally with the shared placement and threading, then
        /// disposes it after it closes.
        /// </summary>
        private void showSettingsPin()
        {
            try
            {
                var settingsForm = new SettingsPinForm();

                settingsForm.StartPosition = FormStartPosition.Manual;
                var formX = (Screen.PrimaryScreen.Bounds.Width - settingsForm.Width) / 2;
                var formY = (Screen.PrimaryScreen.Bounds.Height - settingsForm.Height) / 4;
                settingsForm.Location = new Point(formX, formY);
                settingsForm.TopMost = true;
                if (InvokeRequired)
                {
                    Invoke(new Action(() =>
                    {
                        settingsForm.ShowDialog();
                        settingsForm.Dispose();
                    }));
                }
                else
                {
                    settingsForm.ShowDialog();
                    settingsForm.Dispose();
                }
            }
            catch (Exception ex)
            {
                handleException(ex, "showSettingsPin");
            }
        }

        /// <summary>
        /// Shows the printer settings dialog modally with the shared placement and threading, then
        /// disposes it after it closes.
        /// </summary>
        private void showSettingsPrinters()
        {
            try
            {
                var settingsForm = new SettingsPrintersForm();

                settingsForm.StartPosition = FormStartPosition.Manual;
                var formX = (Screen.PrimaryScreen.Bounds.Width - settingsForm.Width) / 2;
                var formY = (Screen.PrimaryScreen.Bounds.Height - settingsForm.Height) / 4;
                settingsForm.Location = new Point(formX, formY);
                settingsForm.TopMost = true;
                if (InvokeRequired)
                {
                    Invoke(new Action(() =>
                    {
                        settingsForm.ShowDialog();
                        settingsForm.Dispose();
                    }));
                }
                else
                {
                    settingsForm.ShowDialog();
                    settingsForm.Dispose();
                }
            }
            catch (Exception ex)
            {
                handleException(ex, "showSettingsPrinters");
            }
        }

        /// <summary>
        /// Shows the cash drawer settings dialog modally with the shared placement and threading,
        /// then disposes it after it closes.
        /// </summary>
        private void showSettingsCashdrawer()
        {
            try
            {
                var settingsForm = new SettingsCashdrawerForm();

                settingsForm.StartPosition = FormStartPosition.Manual;
                var formX = (Screen.PrimaryScreen.Bounds.Width - settingsForm.Width) / 2;
                var formY = (Screen.PrimaryScreen.Bounds.Height - settingsForm.Height) / 4;
                settingsForm.Location = new Point(formX, formY);
                settingsForm.TopMost = true;
                if (InvokeRequired)
                {
                    Invoke(new Action(() =>
                    {
                        settingsForm.ShowDialog();
                        settingsForm.Dispose();
                    }));
                }
                else
                {
                    settingsForm.ShowDialog();
                    settingsForm.Dispose();
                }
            }
            catch (Exception ex)
            {
                handleException(ex, "showSettingsCashdrawer");
            }
        }
        /// <summary>
        /// Reopens settings and calls navigate. OpenSettings sits outside the try, so its
        /// exceptions reach the caller.
        /// </summary>
        private void restart(bool noBrowser = false)
        {
            OpenSettings();

            try
            {
                navigate(noBrowser);
            }
            catch (Exception ex)
            {
                handleException(ex, "restart");
                // On a navigation failure, an error message is sent as the "voMessage:" prefix
                // followed by the JSON of a voMessage.
                SendMessageToVO("voMessage:" + JsonConvert.SerializeObject(new voMessage("[]Url niet correct", "error")));
            }
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception ex)
            {
                handleException(ex, "exitToolStripItem");
            }
        }

        /// <summary>
        /// Retries the head of openQueue without re-queuing it. This is used when an entry has been
        /// dropped or the current one is finished.
        /// </summary>
        private void TourniquetOpen()
        {
            if (openQueue.Count == 0) return;
            TourniquetOpen(openQueue[0], false);
        }
        /// <summary>
        /// With addToQueue, a tourniquet whose Value text equals one already queued is ignored. A
        /// new entry is only processed at once when the queue was empty; otherwise it waits until
        /// timerTourniquet_Tick removes the head and calls the parameterless overload.
        /// </summary>
        private void TourniquetOpen(XElement tourniquet, bool addToQueue = true)
        {
            if (addToQueue)
            {
                int foundAt = openQueue.FindIndex(x => x.Value == tourniquet.Value);
                if(foundAt >= 0) return;
                openQueue.Add(tourniquet);
                if (openQueue.Count > 1) return;
            }
            try
            {
                // The request flag and lastXElement are set before the tourniquetIsOpen check. A
                // request blocked by a pending open check is therefore remembered and replayed by
                // timerCheckOpen_Tick.
                requestTourniquetOpen = true;
                lastXElement = tourniquet;
                if (!tourniquetIsOpen)
                {
                    // An IsUSB of "1" selects 9600 baud. Anything else selects 1200 baud with DTR
                    // and RTS raised. A missing IsUSB or Comport element throws and lands in the
                    // outer catch.
                    tourniquetUSB = tourniquet.Element("IsUSB").Value == "1";
                    bool checkOpen = false;
                    if (tourniquet.Element("CheckOpen") != null) checkOpen = tourniquet.Element("CheckOpen").Value == "1";
                    if (tourniquetUSB)
                    {
                        _tourniquet = new SerialPort(tourniquet.Element("Comport").Value, 9600, Parity.None, 8, StopBits.One);
                    }
                    else
                    {
                        _tourniquet = new SerialPort(tourniquet.Element("Comport").Value, 1200, Parity.None, 8, StopBits.One)
                        {
                            DtrEnable = true,
                            RtsEnable = true
                        };
                    }
                    try
                    {
                        int signalLength = 0;
                        // SignalLength is capped at 10 seconds, and values below 1 become 1. For
                        // example, "0" gives a 1000 ms interval and "25" gives 10000 ms. A value
                        // that does not parse drops this entry and moves to the next.
                        if (int.TryParse(tourniquet.Element("SignalLength").Value, out signalLength))
                        {
                            if (signalLength > 10)
                            {
                                signalLength = 10;
                            }
                            _tourniquet.Open();
                            if (_tourniquet.IsOpen)
                            {
                                if (tourniquetUSB)
                                {
                                    // Only the USB variant sends this three-byte command after
                                    // opening. timerTourniquet_Tick sends the matching command and
                                    // closes the port.
                                    byte[] sendChars = new byte[]{0xFF, 0x01, 0x01 };
                                    _tourniquet.Write(sendChars, 0, 3);
                                }

                                timerTourniquet.Interval = Math.Max(signalLength, 1) * 1000;
                                timerTourniquet.Start();
                            }
                        }
                        else
                        {
                            openQueue.Remove(tourniquet);
                            TourniquetOpen();
                        }
                        // The request flag is cleared here even when the port did not report open,
                        // so timerCheckOpen_Tick replays only requests made after this point.
                        requestTourniquetOpen = false;
                        // With CheckOpen, further opens are blocked until timerCheckOpen_Tick
                        // confirms that the port can be opened again.
                        if (checkOpen)
                        {
                            tourniquetIsOpen = true;
                            timerCheckOpen.Start();
                        }
                    }
                    catch (Exception)
                    {
                        //ER is geen tourniquet aangesloten
                        if (checkOpen)
                        {
                            // With CheckOpen, a failed open still starts the polling check and
                            // leaves the entry queued. Without CheckOpen, the user is told the
                            // configured port is missing and the queue advances.
                            tourniquetIsOpen = true;
                            timerCheckOpen.Start();
                        }
                        else
                        {
                            SendMessageToVO("voMessage:" + JsonConvert.SerializeObject(new voMessage("U heeft een tourniquet ingesteld op " + tourniquet.Element("Comport").Value + ", maar deze is niet aanwezig", "info")));
                            openQueue.Remove(tourniquet);
                            TourniquetOpen();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                handleException(ex, "TourniquetOpen");
            }
        }

        /// <summary>
        /// Polls until the tourniquet port can be opened by a fresh SerialPort with the same speed
        /// and line settings. While the port is still held, Open throws and the catch restarts the
        /// timer. On success, tourniquetIsOpen is cleared and any request recorded since then is
        /// replayed with lastXElement.
        /// </summary>
        private void timerCheckOpen_Tick(object sender, EventArgs e)
        {
            try
            {
                timerCheckOpen.Stop();
                int speed = 1200;
                Boolean setDtrRts = true;
                if (tourniquetUSB)
                {
                    speed = 9600;
                    setDtrRts = false;
                }
                using (var sp = new SerialPort(_tourniquet.PortName, speed, Parity.None, 8, StopBits.One))
                {
                    if (setDtrRts)
                    {
                        sp.DtrEnable = true;
                        sp.RtsEnable = true;
                    }
                    sp.Open();
                    sp.Close();
                    tourniquetIsOpen = false;
                    if (requestTourniquetOpen)
                    {
                        TourniquetOpen(lastXElement, false);
                    }
                }
            }
            catch (Exception)
            {
                timerCheckOpen.Start();
            }

        }

        /// <summary>
        /// Ends the signal started by TourniquetOpen. The timer is a System.Timers.Timer, so it is
        /// stopped through the sender before the port is touched.
        /// </summary>
        private void timerTourniquet_Tick(object sender, EventArgs e)
        {
            try
            {
                ((Timer)sender).Stop();
                if (_tourniquet.IsOpen)
                {
                    if (tourniquetUSB)
                    {
                        byte[] sendChars = new byte[] { 0xFF, 0x01, 0x00 };
                        _tourniquet.Write(sendChars, 0, 3);
                        _tourniquet.Close();
                    }
                    else
                    {
                        // The non-USB port is closed, then reopened with 7 data bits, ASCII
                        // encoding, no handshake and 500 ms timeouts. Its buffers are discarded
                        // before it is released again.
                        string ComPort = _tourniquet.PortName;
                        _tourniquet.Close();
                        _tourniquet = new SerialPort(ComPort, 1200, Parity.None, 7, StopBits.One)
                        {
                            DtrEnable = true,
                            Encoding = Encoding.ASCII,
                            Handshake = Handshake.None,
                            ReadTimeout = 500,
                            WriteTimeout = 500
                        };
                        try
                        {
                            _tourniquet.Open();
                            _tourniquet.DiscardInBuffer();
                            _tourniquet.DiscardOutBuffer();
                            _tourniquet.Dispose();
                            _tourniquet.Close();
                        }
                        catch (Exception)
                        {
                            //ER is geen tourniquet aangesloten
                            SendMessageToVO("voMessage:" + JsonConvert.SerializeObject(new voMessage("U heeft een tourniquet ingesteld op " + ComPort + ", maar deze is niet aanwezig", "info")));
                            _tourniquet.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                handleException(ex,"timerTourniquet_Tick");
            }
            // The queue advances after the try/catch, so the head is removed and the next entry is
            // started even when closing the port failed.
            if (openQueue.Count > 0) {
                openQueue.RemoveAt(0);
            }
            if (openQueue.Count > 0) {
                TourniquetOpen();
            }
        }

        /// <summary>
        /// Stops capturing on every scanner before disposing the scanner manager, then releases the
        /// licences in licensesMain. A failure in either step is logged and does not cancel the
        /// close.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (scannerMan != null)
                {
                    foreach (var s in scannerMan.Scanners)
                    {
                        s.StopCapturing();
                    }
                    scannerMan.Dispose();
                }

                VingerscanUtils.ReleaseLicenses(licensesMain);
            }
            catch (Exception ex)
            {
                handleException(ex, "MainForm_FromClosing");
            }
        }
        /// <summary>
        /// Rounds to two decimals away from zero and formats the result as "0.00". When the digit
        /// just after DecimalPlaces in the text form is "5", half a unit of that position is added
        /// before rounding. For 1.005 with DecimalPlaces 2, the digits are "005" and the third is
        /// "5", so 0.005 is added to give 1.010, which rounds to "1.01". An exception returns an
        /// empty string.
        /// </summary>
        private string RoundRight(decimal NumberToRound, int DecimalPlaces)
        {
            try
            {
                decimal keepNumber = decimal.Round(NumberToRound, 2, MidpointRounding.AwayFromZero);
                string decValue = NumberToRound.ToString();
                if (NumberToRound.ToString().Contains("."))
                {
                    decValue = decValue.Split('.')[1];
                    if (decValue.Length > DecimalPlaces)
                    {
                        decValue = decValue.Substring(DecimalPlaces, 1);
                        if (decValue == "5")
                        {
                            Decimal checkNumber = 5 / (decimal)(Math.Pow(10, (DecimalPlaces + 1)));
                            keepNumber = NumberToRound + checkNumber;
                            keepNumber = decimal.Round(keepNumber, 2, MidpointRounding.AwayFromZero);
                        }
                    }
                }
                return string.Format("{0:0.00}", keepNumber);
            }
            catch (Exception ex)
            {
                handleException(ex, "RoundRight");
                return "";
            }
        }

        private void Vingerscan_Clear()
        {
            try
            {
                Vingerscan_ClearView();
            }
            catch (Exception ex)
            {
                handleException(ex, "Vingerscan_Clear");
            }
        }

        private void Vingerscan_ClearView() { }

        /// <summary>
        /// Returns true as soon as a Reader has Type "Vinger". Missing PartnerSettings or Readers
        /// elements are first added to the in-memory settings, so the lookups below always find a
        /// Readers element.
        /// </summary>
        private bool checkFingerPresent()
        {
            bool checkResult = false;
            try
            {
                XElement myXml = settings.Root;
                if (myXml == null)
                {
                    settings.Add(new XElement("PartnerSettings"));
                    myXml = settings.Root;
                }
                if (settings.Root.Elements("Readers").FirstOrDefault() == null)
                {
                    settings.Root.Add(new XElement("Readers"));
                }
                XElement readers = myXml.Elements("Readers").FirstOrDefault();
                IEnumerable<XElement> reader = readers.Elements("Reader");
                foreach (XElement element in reader)
                {
                    // A Reader without a Type element throws here. The exception is logged and
                    // false is returned.
                    if (element.Element("Type").Value == "Vinger")
                    {
                        checkResult = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                handleException(ex, "checkFingerPresent");
            }
            return checkResult;
        }

        /// <summary>
        /// Returns true for the first Reader that has a non-blank TextOnButton or a Type among the
        /// five listed below. As a side effect it sets cardreaderText to that text or to the type's
        /// default label. A Reader with any other Type, such as "Vinger", is skipped and leaves
        /// cardreaderText unchanged.
        /// </summary>
        private bool checkCardReaderPresent()
        {
            bool checkResult = false;
            try
            {
                XElement myXml = settings.Root;
                if (myXml == null)
                {
                    settings.Add(new XElement("PartnerSettings"));
                    myXml = settings.Root;
                }
                if (settings.Root.Elements("Readers").FirstOrDefault() == null)
                {
                    settings.Root.Add(new XElement("Readers"));
                }
                XElement readers = myXml.Elements("Readers").FirstOrDefault();
                IEnumerable<XElement> reader = readers.Elements("Reader");
                foreach (XElement element in reader)
                {
                    XElement textOnButton = element.Element("TextOnButton");
                    if (textOnButton != null && !string.IsNullOrWhiteSpace(textOnButton.Value))
                    {
                        cardreaderText = textOnButton.Value;
                        checkResult = true;
                    }
                    else
                    {
                        switch (element.Element("Type").Value)
                        {
                            case "Magneet":
                                cardreaderText = "Magneetkaart";
                                checkResult = true;
                                break;
                            case "Rfid":
                                cardreaderText = "RFID kaart";
                                checkResult = true;
                                break;
                            case "Sleutel":
                                cardreaderText = "Sleutelhanger";
                                checkResult = true;
                                break;
                            case "Barcode":
                                cardreaderText = "Barcode kaart";
                                checkResult = true;
                                break;
                            case "Anders":
                                cardreaderText = "Kaart";
                                checkResult = true;
                                break;
                        }
                    }
                    // Stopping at the first match keeps cardreaderText from the first qualifying
                    // reader rather than the last.
                    if (checkResult)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                handleException(ex, "checkCardPresent");
            }
            return checkResult;
        }

        /// <summary>
        /// Returns true when at least one Tourniquet element exists under Tourniquets. Missing
        /// PartnerSettings or Tourniquets elements are added to the in-memory settings first.
        /// </summary>
        private bool checkTourniquetPresent()
        {
            bool checkResult = false;
            try
            {
                XElement myXml = settings.Root;
                if (myXml == null)
                {
                    settings.Add(new XElement("PartnerSettings"));
                    myXml = settings.Root;
                }
                if (settings.Root.Elements("Tourniquets").FirstOrDefault() == null)
                {
                    settings.Root.Add(new XElement("Tourniquets"));
                }
                XElement tourniquets = myXml.Elements("Tourniquets").FirstOrDefault();
                IEnumerable<XElement> tourniquetElements = tourniquets.Elements("Tourniquet");
                foreach (XElement element in tourniquetElements)
                {
                    checkResult = true;
                    break;
                }
            }
            catch (Exception ex)
            {
                handleException(ex, "checkTourniquetPresent");
            }
            return checkResult;
        }

        /// <summary>
        /// Reopens settings and reads CashDrawerPrinterID under CashDrawer, adding an empty
        /// CashDrawer element if none exists. An exception yields an empty string.
        /// </summary>
        private string draftPrinterName()
        {
            try
            {
                OpenSettings();
                XElement myXml = settings.Root;
                if (myXml == null)
                {
                    settings.Add(new XElement("PartnerSettings"));
                    myXml = settings.Root;
                }
                if (myXml.Element("CashDrawer") == null)
                {
                    myXml.Add(new XElement("CashDrawer"));
                }
                myXml = myXml.Element("CashDrawer");

                string printerName = Functions.TryGetAddElementValue(myXml, "CashDrawerPrinterID", "");
                return printerName;
            }
            catch (Exception ex)
            {
                handleException(ex, "draftPrinterName");
                return "";
            }
        }

        /// <summary>
        /// Finger events are ignored while customerGuid is null. Otherwise they are forwarded only
        /// while the device settings dialog is open, and its result is stored in handled.
        /// </summary>
        private void Vingerscanner_Finger_Placed(object sender, EventArgs e)
        {
            try
            {
                if (customerGuid == null) return; 
                
                if (settingsDevicesForm != null)
                {
                    handled = settingsDevicesForm.Vingerscanner_Finger_Placed(sender, e);
                }
            }
            catch (Exception ex)
            {
                handleException(ex, "Vingerscanner_Finger_Placed");
            }
        }


        private void Vingerscanner_Finger_Removed(object sender, EventArgs e)
        {

        }

        #endregion
    }
}
