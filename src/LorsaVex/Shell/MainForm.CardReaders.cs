/*
 * Reads card numbers from serial card readers and routes each one by the current mode. It drains
 * every pending line from the port and keeps only letters and digits. It then takes the first line
 * not listed in SkipText and acts on it only if more than half a second has passed since the
 * previous event. The modes are: linking the card to the member in registerMemberId, a one-shot
 * cash-register hand-off, a counter reader that posts to the API and may open a turnstile, and a
 * plain CardEnter message to VO. Shared form state (TijdelijkeInhoud, iTijdLaatste, registercard,
 * onlyCashRegister, registerMemberId, lastReaderPort) carries these modes between events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Neurotec.Biometrics;
using Neurotec.Images;
using System.Drawing.Imaging;
using LorsaVex.Shell.Classes;
using System.Management;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Dynamic;
using LorsaVex.Shell.Forms;
using static System.Net.WebRequestMethods;
using Sentry;
using System.IO.Ports;
using static System.Net.Mime.MediaTypeNames;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;
using Application = System.Windows.Forms.Application;
using DataFormats = System.Windows.Forms.DataFormats;
using ZXing;
namespace LorsaVex.Shell
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Handles the SerialPort DataReceived event, which SerialPort raises on a secondary
        /// thread. That is why closing autoDetectComForm goes through Invoke when it is required.
        /// </summary>
        private void LezerDataOntvangen(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {

                List<string> ontvangst = new List<string>();
                SerialPort serialPort = sender as SerialPort;
                // The short timeout makes ReadLine throw soon after no complete line is left. That
                // exception is the only way out of the read loop below.
                serialPort.ReadTimeout = 100; // 100 milliseconds

                string readBuffer = "";
                while (true)
                {
                    try
                    {
                        // Each complete line becomes one entry. For example, port data
                        // "AB12\r\nCD34" gives the entry "AB12" first, and the catch later adds
                        // "CD34".
                        readBuffer = serialPort.ReadLine();

                        readBuffer = Functions.OnlyNumbersAndLetters(readBuffer);
                        ontvangst.Add(readBuffer);
                    }
                    catch (Exception)
                    {
                        // The unterminated remainder is read, with TijdelijkeInhoud appended after
                        // it, and TijdelijkeInhoud is cleared so that text is used only once.
                        readBuffer = serialPort.ReadExisting() + TijdelijkeInhoud;
                        TijdelijkeInhoud = "";
                        readBuffer = Functions.OnlyNumbersAndLetters(readBuffer);
                        // An entry is added here even when nothing was left, so the list can end
                        // with an empty string.
                        ontvangst.Add(readBuffer);
                        break;
                    }
                }

                // Skips only leading entries whose ";entry;" form occurs in SkipText. For example,
                // with SkipText ";OK;" and entries ["OK", "AB12", "X9"], goodIndex ends at 1,
                // "AB12" is used and "X9" is ignored.
                int goodIndex = 0;
                while (goodIndex < ontvangst.Count)
                {
                    if (SkipText.Contains(";" + ontvangst[goodIndex] + ";"))
                    {
                        ++goodIndex;
                    }
                    else
                    {
                        break;
                    }
                }
                readBuffer = "";
                // When every entry was skipped, readBuffer stays empty and nothing below is
                // dispatched.
                if (goodIndex < ontvangst.Count)
                {
                    readBuffer += ontvangst[goodIndex];
                }
                // DateTime ticks are 100 ns, so 5,000,000 ticks is 0.5 s. A read within half a
                // second of the previous event is ignored.
                if (readBuffer != "" && DateTime.Now.Ticks - iTijdLaatste > 5000000)
                {
                    // Looks up this reader's permissions by port name. They decide whether the
                    // reader may assign cards (Toekennen) or is a counter reader (Balie).
                    portInfo readerPermissions = ReaderPermissionsNew[serialPort.PortName];
                    if (registercard && readerPermissions.Toekennen)
                    {
                        // Cleared before any network call, so a second swipe is not treated as a
                        // registration, whatever the outcome of this one.
                        registercard = false;
                        if (autoDetectComForm.InvokeRequired)
                        {
                            autoDetectComForm.Invoke(new Action(() => {
                                autoDetectComForm.Close();
                            }));
                        }
                        else
                        {
                            autoDetectComForm.Close();
                        }
                        string cardnr = readBuffer;

                        myWebClient client = new myWebClient(token);
                        dynamic nameCard = new ExpandoObject();
                        nameCard.cardnr = cardnr;

                        // Asks the API whether the card number is already linked to a member.
                        String resultCard = client.UploadJson(Functions.apiUrl+"vo/members/get/bycard/", JsonConvert.SerializeObject(nameCard));
                        dynamic dynObjCard = JsonConvert.DeserializeObject(resultCard);

                        // If the card is found, the user must confirm a replacement. On Yes, the
                        // current holder's cardnr is blanked first and the card is then written to
                        // registerMemberId. On No, nothing is sent and registerMemberId is kept.
                        if(dynObjCard.result == "ok" && dynObjCard.pageData.status == "found")
                        {
                            //de kaart is al toegekent, niet toekennen?
                            if(message("Deze kaart is al toegekend aan '" + dynObjCard.pageData.personData.givenName + " " + dynObjCard.pageData.personData.prefix + " " + dynObjCard.pageData.personData.surname + " ("+ dynObjCard.pageData.personData.partner55Id + ")'" + "\r\n" + "Wilt u deze vervangen?", "LorsaVex", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                            {
                                //wel toekennen

                                dynamic removeData = new
                                {
                                    memberId = dynObjCard.pageData.personData.memberId,
                                    cardnr = ""
                                };

                                String removeDataResult = client.UploadJson(Functions.apiUrl + "vo/members/update/", JsonConvert.SerializeObject(removeData));
                                dynamic removeDataResultObj = JsonConvert.DeserializeObject(removeDataResult);

                                // A non-ok result is only reported to VO as an info message, and
                                // the assignment still continues.
                                if (removeDataResultObj.result != "ok")
                                {
                                    SendMessageToVO("voMessage:" + JsonConvert.SerializeObject(new voMessage(Convert.ToString(removeDataResultObj.result), "info")));
                                }

                                dynamic selectData = new
                                {
                                    memberId = registerMemberId,
                                    cardnr = cardnr
                                };
                                String selectDataResult = client.UploadJson(Functions.apiUrl + "vo/members/update/", JsonConvert.SerializeObject(selectData));
                                dynamic selectDataResultObj = JsonConvert.DeserializeObject(selectDataResult);

                                if (selectDataResultObj.result != "ok")
                                {
                                    SendMessageToVO("voMessage:" + JsonConvert.SerializeObject(new voMessage(Convert.ToString(selectDataResultObj.result), "info")));
                                }
                                // Cleared once an assignment has been attempted, so a later
                                // registration needs a fresh member id.
                                registerMemberId = "";
                                //iedereen is bekend word de kaart heropend
                                dynamic openReaderData = new
                                {
                                    rp = readerPermissions,
                                    cardnr = cardnr
                                };

                                // Sends VO the reader permissions together with the newly assigned
                                // card number.
                                SendMessageToVO("NewCard" + JsonConvert.SerializeObject(openReaderData));
                            }
                        }
                        else
                        {
                            // An unlinked card is assigned straight away without a prompt. Any
                            // other status or result does nothing, although registration mode has
                            // already ended.
                            if(dynObjCard.result == "ok" && dynObjCard.pageData.status == "not found")
                            {
                                dynamic selectData = new
                                {
                                    memberId = registerMemberId,
                                    cardnr = cardnr
                                };
                                String selectDataResult = client.UploadJson(Functions.apiUrl + "vo/members/update/", JsonConvert.SerializeObject(selectData));
                                dynamic selectDataResultObj = JsonConvert.DeserializeObject(selectDataResult);

                                if (selectDataResultObj.result != "ok")
                                {
                                    SendMessageToVO("voMessage:" + JsonConvert.SerializeObject(new voMessage(Convert.ToString(selectDataResultObj.result), "info")));
                                }
                                registerMemberId = "";
                                //iedereen is bekend word de kaart heropend
                                dynamic openReaderData = new
                                {
                                    rp = readerPermissions,
                                    cardnr = cardnr
                                };

                                SendMessageToVO("NewCard" + JsonConvert.SerializeObject(openReaderData));
                            }
                        }
                    }
                    else if(onlyCashRegister)
                    {
                        // Cash-register mode works for one read only: it closes the detection
                        // dialog, clears its flag and forwards the card with the reader
                        // permissions.
                        if (autoDetectComForm.InvokeRequired)
                        {
                            autoDetectComForm.Invoke(new Action(() => {
                                autoDetectComForm.Close();
                            }));
                        }
                        else
                        {
                            autoDetectComForm.Close();
                        }
                        onlyCashRegister = false;
                        dynamic cashData = new ExpandoObject();
                        cashData.rp = readerPermissions;
                        cashData.cardnr = readBuffer;

                        SendMessageToVO("CardEnter" + JsonConvert.SerializeObject(cashData));
                    }
                    else if (readerPermissions.Balie)
                    {
                        // A counter reader reports the card to the API together with lorsaVexKey,
                        // this reader's code and its port name.
                        myWebClient client = new myWebClient(token);

                        string code = "";
                        // The code comes from the lezer entry that holds this same SerialPort
                        // object, and it stays empty when there is no such entry.
                        SerialPortClass reader = lezer.FirstOrDefault(x => x.serialPort == serialPort);

                        if (reader != null)
                        {
                            code = reader.code;

                        }

                        dynamic actualData = new
                        {
                            cardLink = readBuffer,
                            id = lorsaVexKey,
                            code = code,
                            readerName = serialPort.PortName,
                            forceNetwork = true
                        };




                        String resultCard = client.UploadJson(Functions.apiUrl + "vo/CardEntered/", JsonConvert.SerializeObject(actualData));
                        dynamic dynObjCard = JsonConvert.DeserializeObject(resultCard);

                        // A non-ok result is reported to VO, but messageType is still evaluated
                        // afterwards.
                        if (dynObjCard.result != "ok")
                        {
                            SendMessageToVO("voMessage:" + JsonConvert.SerializeObject(new voMessage(Convert.ToString(dynObjCard.result), "info")));
                        }



                        bool messageOk = false;
                        string messageType = Convert.ToString(dynObjCard.messageType);
                        // Only "warn", "success" and "info" allow opening. "error", a missing
                        // value or any other type leaves messageOk false.
                        switch (messageType)
                        {
                            case "error":
                                break;
                            case "warn":
                                messageOk = true;
                                break;
                            case "success":
                                messageOk = true;
                                break;
                            case "info":
                                messageOk = true;
                                break;
                        }

                        if (messageOk)
                        {
                            string portName = Convert.ToString(dynObjCard.portName);

                            // Without a portName in the response, the generic TourniquetOpen
                            // message is used and this reader is stored in lastReaderPort.
                            // Otherwise the command becomes TourOpen plus that name, for example
                            // "TourOpenCOM4".
                            if (string.IsNullOrWhiteSpace(portName))
                            {
                                lastReaderPort = serialPort.PortName;
                                // Runs on a separate task so the serial handler is not held up by
                                // opening the turnstile.
                                Task.Factory.StartNew(() => messageReceived("TourniquetOpen"));
                            }
                            else
                            {
                                Task.Factory.StartNew(() => messageReceived(string.Format("TourOpen{0}", portName)));
                            }
                        }
                    }
                    else
                    {
                        // Any other reader forwards the card number, permissions and port name to
                        // VO as a CardEnter message.
                        dynamic objData = new ExpandoObject();
                        objData.rp = readerPermissions;
                        objData.cardnr = readBuffer;
                        objData.portName = serialPort.PortName;
                        SendMessageToVO("CardEnter" + JsonConvert.SerializeObject(objData));
                    }
                }


                // Stamped after every event, including ignored and skipped ones. Continuous data
                // therefore keeps extending the half-second quiet period.
                iTijdLaatste = DateTime.Now.Ticks;
            }
            catch (Exception ex)
            {
                // Any failure, from the port, the API call or the dynamic JSON access, ends this
                // event and is passed to handleException with this method's name.
                handleException(ex, "LezerDataOntvangen");
            }
        }

    }
}
