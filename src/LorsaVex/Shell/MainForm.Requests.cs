/*
 * Handles requests and answers through SendMessageToVO, mostly with pipe-separated text. Opening a
 * tourniquet reads the settings XML. A reader port, whether passed in or taken once from
 * lastReaderPort, is mapped through Readers to its tourniquet, or matched directly against a
 * tourniquet comport. With no port, a single configured tourniquet is opened and several are sent
 * out as JSON for a choice. Photo capture shuts any QR screen for the length of a modal dialog and
 * restarts it afterwards, while login, card registration and pin payment each run one step and
 * report back.
 */
using System;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using Newtonsoft.Json;
using Microsoft.AspNetCore.SignalR.Client;
using System.Management;
using System.Drawing.Imaging;
using System.Threading;
using Timer = System.Windows.Forms.Timer;
using LorsaVex.Shell.Classes;

namespace LorsaVex.Shell
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// The port is chosen in priority order: the argument, then lastReaderPort, then none,
        /// which falls back to the configured tourniquet list.
        /// </summary>
        private void openTourniquet(String fixedReaderPort = "")
        {

            String readerPort = "";

            if (!String.IsNullOrWhiteSpace(fixedReaderPort))
                readerPort = fixedReaderPort;
            else
            {
                if (!string.IsNullOrWhiteSpace(lastReaderPort))
                {
                    readerPort = lastReaderPort;

                    // Cleared on use, so a later call without a port cannot open a tourniquet
                    // again from the same remembered reader.
                    lastReaderPort = "";
                }
            }

            // With no port known, two or more configured tourniquets are offered for a choice,
            // exactly one is opened directly, and none does nothing.
            if (string.IsNullOrWhiteSpace(readerPort))
            {
                List<XElement> tourniquetsFound = new List<XElement>(); // Lijst met XElements 

                List<sendT> sendTourniquetsFound = new List<sendT>(); // List other tourniquets for send

                var xmlTourniquetList = settings.Root.Element("Tourniquets");

                if (xmlTourniquetList != null)
                {
                    foreach (var tourniquetElement in xmlTourniquetList.Elements("Tourniquet"))
                    {
                        tourniquetsFound.Add(tourniquetElement);
                        // Each Tourniquet entry needs Comport and Description children, because
                        // Element returns null for a missing child and .Value then throws.
                        sendTourniquetsFound.Add(new sendT() { comport = tourniquetElement.Element("Comport").Value, description = tourniquetElement.Element("Description").Value });
                    }
                }

                if (tourniquetsFound.Count() > 1)
                {
                    // Two entries, for example, are sent as chooseTourniquet| followed by a JSON
                    // array of two objects carrying description and comport.
                    SendMessageToVO("chooseTourniquet|" + JsonConvert.SerializeObject(sendTourniquetsFound));
                }
                else if (tourniquetsFound.Count() == 1)
                {
                    this.TourniquetOpen(tourniquetsFound[0], true);
                }
            } else
            {
                bool found = false;

                var xmlReaders = settings.Root.Element("Readers");
                if (xmlReaders != null)
                {
                    // Matches the first reader whose Comport equals the port exactly, as an
                    // ordinal comparison; that reader's Tourniquet child holds the comport of the
                    // tourniquet it drives.
                    var reader = xmlReaders.Elements("Reader").OfType<XElement>().FirstOrDefault(x => x.Element("Comport").Value == readerPort);

                    if (reader != null)
                    {
                        var xmlTourniquets = settings.Root.Element("Tourniquets");

                        if (xmlTourniquets != null)
                        {
                            var tourniquet = xmlTourniquets.Elements("Tourniquet").OfType<XElement>().FirstOrDefault(x => x.Element("Comport").Value == reader.Element("Tourniquet").Value);

                            if (tourniquet != null)
                            {
                                this.TourniquetOpen(tourniquet, true);
                                found = true;
                            }
                        }
                    }
                }

                // When the port is not a configured reader, or its tourniquet is missing, the port
                // itself is tried as a tourniquet comport.
                if (!found)
                {
                    var xmlTourniquets = settings.Root.Element("Tourniquets");

                    if (xmlTourniquets != null)
                    {
                        var tourniquet = xmlTourniquets.Elements("Tourniquet").OfType<XElement>().FirstOrDefault(x => x.Element("Comport").Value == readerPort);

                        if (tourniquet != null)
                        {
                            this.TourniquetOpen(tourniquet, true);
                            found = true;
                        }
                    }
                }
            }
        }

        private void createPhoto(string message)
        {
            try
            {
                bool foundopen = false;

                // foundopen records that a QR screen was running, so StartQReader is called
                // afterwards only in that case.
                if (qrscreen != null)
                {
                    foundopen = true;

                    this.qrscreen.quit();

                    this.qrscreen = null;
                }

                CreatePhoto form = new CreatePhoto();

                form.StartPosition = FormStartPosition.Manual;
                form.Size = new System.Drawing.Size(0, 0);
                // x is this form's width minus 750 and y is 100, so a 1920-wide form puts the
                // dialog at (1170, 100).
                form.Location = new Point(this.Size.Width - 750, 100);

                form.ShowDialog();

                if (form.DialogResult == DialogResult.OK)
                {
                    // Only an OK result sends anything; message is passed back between NewPhoto|
                    // and the Base64 image.
                    SendMessageToVO("NewPhoto|" + message + "|" + form.Base64EncodedImage);
                }
                form.Dispose();

                if (foundopen)
                    StartQReader();

            }
            catch (Exception ex)
            {
                this.handleException(ex, "createPhoto");
            }
        }

        /*
         * Voor schil
         */
        private void VO_Login(string message)
        {
            try
            {
                // Settings are cleared before parsing, so a failure in any later step leaves them
                // cleared and sends the error back instead.
                this.ClearSettings();

                dynamic messagejson = JsonConvert.DeserializeObject(message);

                this.token = messagejson.token;

                // LoadFingers runs after the token is stored and before LoadSettings;
                // checkUpdateShell and lorsaVexKey are acted on only when present and non-empty.
                this.LoadFingers();

                if (!String.IsNullOrEmpty(Convert.ToString(messagejson.checkUpdateShell)))
                    this.CheckUpdateShell(Convert.ToString(messagejson.checkUpdateShell));

                if (!String.IsNullOrEmpty(Convert.ToString(messagejson.lorsaVexKey)))
                    this.lorsaVexKey = Convert.ToString(messagejson.lorsaVexKey);

                this.LoadSettings();
            }
            catch (Exception ex)
            {
                this.handleException(ex, "VO_Login");

                // This reply uses a colon after voMessage rather than the pipe used by other
                // replies.
                this.SendMessageToVO("voMessage:" + JsonConvert.SerializeObject(new Classes.voMessage(ex.Message, "error")));
            }
        }

        private void VO_RegisterCard(string message)
        {
            try
            {
                dynamic messagejson = JsonConvert.DeserializeObject(message);

                // registerMemberId and registercard stay set while the modal dialog runs, and the
                // flag is false again once it closes.
                this.registerMemberId = messagejson.memberId;
                this.registercard = true;

                this.autoDetectComForm = new AutoDetectComForm(false, false, null, false);
                this.autoDetectComForm.StartPosition = FormStartPosition.Manual;

                // The form is centred horizontally and placed a quarter of the free height from
                // the top, so a 1920x1080 screen and a 400x300 form give (760, 195).
                var x = (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width - autoDetectComForm.Width) / 2;
                var y = (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - autoDetectComForm.Height) / 4;
                this.autoDetectComForm.Location = new System.Drawing.Point(x, y);

                this.autoDetectComForm.TopMost = true;

                this.autoDetectComForm.ShowDialog();

                if (this.registercard)
                {
                    this.registercard = false;
                }

                this.autoDetectComForm.Dispose();
                this.autoDetectComForm = null;
            }
            catch (Exception ex) {
                this.handleException(ex, "VO_RegisterCard");
            }
        }

        private void Pin(string code, string pinAmount, string pinComPoort)
        {
            try { 

                int status = PinClass.SetPin(pinAmount, pinComPoort);

                // The status is appended after PinReady and code with no separator, so code 7 with
                // status 0 sends PinReady70.
                this.SendMessageToVO("PinReady" + code + status.ToString());

            }
            catch (Exception ex)
            {
                this.handleException(ex, "Pin(code:" + code + ", pinAmount:" + pinAmount + ", pinComPoort:" + pinComPoort);
                // On failure, only the bare exception text is sent, not a PinReady reply.
                this.SendMessageToVO(ex.Message);   
            }
        }
    }
    #region other classes

    /// <summary>
    /// Shape of each entry in the chooseTourniquet list, copied from a Tourniquet element's Comport
    /// and Description.
    /// </summary>
    public class sendT
    {
        public String description { get; set; }
        public String comport { get; set; }
    }

    #endregion
}
