/*
 * Handles each fingerprint image from an FPScanner. The image is turned into a template and
 * matched against the in-memory myFingers list. The result then goes to an open settings or
 * auto-detect form, to enrollment of a new finger, or to a counter API call. Extraction and
 * matching failures are reported through SendMessageToVO as serialized voMessage objects. The
 * handler reads and resets shared fields (customerGuid, handled, NewFingerscan, memberId,
 * balieActief), and matching always runs before any form sees the event.
 */
using Neurotec.Biometrics;
using Neurotec.DeviceManager;
using Neurotec.Licensing;
using Neurotec.Images;
using Newtonsoft.Json;
using System;
using System.Drawing;
using System.Management;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using LorsaVex.Shell.Classes;
using WebCam_Capture;


namespace LorsaVex.Shell
{
    public partial class MainForm : Form
    {
        private void VingerScanner_ImageScanned(object sender, FPScannerImageScannedEventArgs ea)
        {
            try
            {
                // Without a customer context every scan is dropped before any extraction.
                if (customerGuid == null)
                {
                    return;
                }

                // The handled flag suppresses exactly one scan and is cleared, so the following
                // scan is processed normally.
                if (handled)
                {
                    handled = false; return;
                }
                NFRecord template = null;
                // The extractor's using block disposes only this clone, so ea.Image stays usable
                // for the forms and for enrollment further down.
                NGrayscaleImage image = (NGrayscaleImage)ea.Image.Clone();

                NfeExtractionStatus status;
                try
                {
                    using (NFExtractor extractor = new NFExtractor())
                    using (image)
                        template = extractor.Extract(image, NFPosition.Unknown, NFImpressionType.LiveScanPlain, out status);

                    // Only TemplateCreated continues. Three known statuses map to short tags, so
                    // TooFewMinutiae is reported as "<low_points>", while any other status is
                    // reported by its enum name.
                    if (status != NfeExtractionStatus.TemplateCreated)
                    {
                        string statusString = status.ToString();
                        switch (status)
                        {
                            case NfeExtractionStatus.ObjectNotFound:
                                statusString = "<not_found>";
                                break;
                            case NfeExtractionStatus.QualityCheckFailed:
                                statusString = "<low_quality>";
                                break;
                            case NfeExtractionStatus.TooFewMinutiae:
                                statusString = "<low_points>";
                                break;
                        }

                        string message = $"Inlezen vingerscan mislukt: {statusString}";
                        SendMessageToVO("voMessage:" + JsonConvert.SerializeObject(new voMessage(message, "error")));
                        return;
                    }
                }
                catch (Exception ex)
                {
                    handleException(ex, "VignerScanner_ImageScanned");
                    string foutmelding = $"Inlees fout: {ex.Message}";
                    SendMessageToVO("voMessage:" + JsonConvert.SerializeObject(new voMessage(foutmelding, "error")));
                    return;
                }

                int memberId = 0;

                // This returns the matched member's id, or -1 when nothing matches or matching
                // throws.
                memberId = Vingerscanner_ZoekVinger(template);

                if (settingsDevicesForm != null)
                {
                    // A true return from the settings form means it consumed the scan. The
                    // auto-detect form's result is ignored, and processing continues after it.
                    if (settingsDevicesForm.VingerScanner_ImageScanned(sender, ea)) return;
                }
                else if (autoDetectComForm != null)
                {
                    autoDetectComForm.VingerScanner_ImageScanned(sender, ea);
                }

                // Enrollment is one-shot because the flag is cleared first. A finger that already
                // matches a member is not stored again. Otherwise the template is stored under the
                // field this.memberId, not the local match result, which is -1 here.
                if (NewFingerscan)
                {
                    NewFingerscan = false;
                    if (memberId > 0)
                    {
                        return;
                    }
                    else
                    {
                        Vingerscan_AddRecord(customerGuid, this.memberId, template.Save(), ea.Image);
                    }

                    return;
                }

                if (balieActief)
                {
                    // The reader key is "V" plus the bracketed part of the scanner Id. A missing
                    // key makes the indexer throw, and the outer catch handles it.
                    portInfo portInfo = ReaderPermissionsNew["V" + Functions.GetBrackets(((FPScanner)sender).Id)];

                    myWebClient wc = new myWebClient(token);
                    var data = new
                    {
                        memberId = memberId,
                        readerId = portInfo,
                    };
                    string apiQuery = Functions.apiUrl + "vo/FingerEntered";
                    var response = wc.UploadJson(apiQuery, JsonConvert.SerializeObject(data));
                    dynamic jResult = JsonConvert.DeserializeObject(response);
                    // Any result other than "ok" is shown as an info message. Appending "" turns a
                    // missing result into an empty string instead of null.
                    if (Convert.ToString(jResult["result"] + "") != "ok")
                    {
                        SendMessageToVO("voMessage:" + JsonConvert.SerializeObject(new voMessage(Convert.ToString(jResult["result"] + "") + "", "info")));
                    }
                    return;
                }

            }
            catch (Exception ex)
            {
                handleException(ex, "VingerScanner_ImageScanned");
            }
        }

        /// <summary>
        /// Searches linearly, running a full IdentifyStart/IdentifyNext/IdentifyEnd cycle with the
        /// probe for each stored finger. The first positive score wins. Stored entries with a null
        /// template score 0 and never match. On an empty list or no match it returns -1.
        /// </summary>
        private int Vingerscanner_ZoekVinger(NFRecord template)
        {
            DateTime startTijd = DateTime.Now;
            int MemberId = -1;
            int score = -1;
            // stap holds the last matcher phase entered, so the error message names the call that
            // failed, e.g. "IdentifyNext: …".
            string stap = "";
            try
            {
                startTijd = DateTime.Now;


                bool found = false;
                for (int i = 0; !found && myFingers.Count > i; i++)
                {
                    byte[] tmpl = myFingers[i].Template;
                    stap = "IdentifyStart";
                    Vingerscan_Data.NMatcher.IdentifyStart(template.Save());
                    stap = "IdentifyNext";
                    if (tmpl != null)
                        score = Vingerscan_Data.NMatcher.IdentifyNext(tmpl);
                    else
                        score = 0;
                    stap = "IdentifyEnd";
                    Vingerscan_Data.NMatcher.IdentifyEnd();

                    // Any score above zero counts as a match, so the scan takes the first matching
                    // entry in list order, not the best-scoring one.
                    if (score > 0)
                    {
                        MemberId = myFingers[i].MemberId;
                        found = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                handleException(ex, "Vingerscanner_ZoekVinger");
                SendMessageToVO("voMessage:" + JsonConvert.SerializeObject(new voMessage(stap + ": " + ex.Message, "info")));
            }
            DateTime eindTijd = DateTime.Now;
            double duur = (eindTijd - startTijd).TotalMilliseconds;

            return MemberId;
        }
    }
}
