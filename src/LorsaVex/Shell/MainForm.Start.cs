using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.AspNetCore.SignalR.Client;
using Neurotec.Biometrics;
using Neurotec.DeviceManager;
using Neurotec.Images;
using Newtonsoft.Json;
using Sentry;
using LorsaVex.Shell.Classes;
using LorsaVex.Shell.Forms;
using LorsaVex.Shell.Forms_Settings;
using WebCam_Capture;

namespace LorsaVex.Shell
{
    public partial class MainForm : Form
    {
        private XDocument settings;
        private string settingFile;
        private string token = "";
        private string lorsaVexKey = "";
        private Guid hardwareId;
        private dynamic loginResult;
        private Guid? customerGuid;
        private int customerId;
        private int memberId;
        private string registerMemberId = "";
        private List<fingerscanClass> myFingers = new List<fingerscanClass>();
        private List<SerialPortClass> lezer = new List<SerialPortClass>();
        private AutoDetectComForm autoDetectComForm;
        private SettingsDevicesForm settingsDevicesForm;
        private QRScreen qrscreen;
        private WebCamCapture webcam;
        private FPScannerMan scannerMan;
        private string licensesMain;
        private Process chrome;
        private Process customerScreenProcess;
        private string processFilename;
        private string startedBrowser;
        private List<XElement> openQueue = new List<XElement>();
        private SerialPort _tourniquet;
        private XElement lastXElement;
        private string lastReaderPort = "";
        private bool tourniquetUSB;
        private bool tourniquetIsOpen;
        private bool requestTourniquetOpen;
        private bool registercard;
        private bool onlyCashRegister;
        private bool scanFinger;
        private bool NewFingerscan;
        private bool handled;
        private bool balieActief;
        private bool vingerScannerPresent;
        private string cardreaderText = "";
        private bool allowClose;
        private bool allowVisible;
        private long iTijdLaatste;
        private string TijdelijkeInhoud = "";
        private string SkipText = ";;";
        private readonly bool noBrowser;
        private HubConnection hubConnection;

        private string MKfontName, MKbackground, MKshowName;
        private int MKfontSize, MKfontColorA, MKfontColorR, MKfontColorG, MKfontColorB;
        private bool MKfontB, MKfontU, MKfontI, MKfontS;
        private int MKleft, MKtop, MKwidth, MKheight, MKnaamX, MKnaamY;
        private bool MKshowAddress, MKshowPCCity, MKshowLastname, MKshowBirthday, MKshowCode, MKshowPrefix, MKshowFirstname, MKshowPhoto, MKshowBarcode, MKshowQR;
        private int MKadresX, MKadresY, MKpcwoonplaatsX, MKpcwoonplaatsY, MKachternaamX, MKachternaamY, MKgebdatumX, MKgebdatumY;
        private int MKnummerX, MKnummerY, MKtussenX, MKtussenY, MKvoornaamX, MKvoornaamY;
        private int MKfotoX, MKfotoY, MKfotoW, MKfotoH, MKbarcodeX, MKbarcodeY, MKbarcodeW, MKbarcodeH, MKqrX, MKqrY, MKqrW, MKqrH;

        public MainForm(bool noBrowser = false)
        {
            InitializeComponent();
            this.noBrowser = noBrowser;
            currentFileName = Application.ExecutablePath;
        }

        protected override void SetVisibleCore(bool value)
        {
            if (!allowVisible && !IsHandleCreated)
            {
                CreateHandle();
                OnLoad(EventArgs.Empty);
            }
            base.SetVisibleCore(allowVisible && value);
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            restart(noBrowser);
            Vingerscan_Start();
        }

        private void settingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            showSettingsGeneral();
        }

        private void restartToolStripMenuItem_Click(object sender, EventArgs e)
        {
            restart();
        }

        private void Vingerscan_Start()
        {
            try
            {
                licensesMain = VingerscanUtils.ObtainLicenses();
                if (string.IsNullOrEmpty(licensesMain))
                {
                    LogIt("Vingerscan: geen licentie verkregen, de vingerscanner staat uit");
                    return;
                }
                Vingerscan_Init();
            }
            catch (Exception ex)
            {
                handleException(ex, "Vingerscan_Start");
            }
        }

        // Alleen na het verkrijgen van de licenties
        private void Vingerscan_Init()
        {
            Vingerscan_Data.NMatcher = new NFMatcher();
            scannerMan = new FPScannerMan(this);
            foreach (FPScanner scanner in scannerMan.Scanners)
            {
                scanner.ImageScanned += VingerScanner_ImageScanned;
                scanner.FingerPlaced += Vingerscanner_Finger_Placed;
                scanner.FingerRemoved += Vingerscanner_Finger_Removed;
                scanner.StartCapturing();
            }
        }

        private void Vingerscan_AddRecord(Guid? customerGuid, int memberId, byte[] template, NGrayscaleImage image)
        {
            try
            {
                string imageBase64;
                using (Bitmap bitmap = image.ToBitmap())
                using (MemoryStream stream = new MemoryStream())
                {
                    bitmap.Save(stream, ImageFormat.Png);
                    imageBase64 = Convert.ToBase64String(stream.ToArray());
                }
                myWebClient wc = new myWebClient(token);
                var data = new
                {
                    customerGuid = customerGuid,
                    memberId = memberId,
                    template = template,
                    image = imageBase64
                };
                var response = wc.UploadJson(Functions.apiUrl + "vo/Fingers/Add", JsonConvert.SerializeObject(data));
                dynamic jResult = JsonConvert.DeserializeObject(response);
                if (Convert.ToString(jResult["result"] + "") != "ok")
                {
                    SendMessageToVO("voMessage:" + JsonConvert.SerializeObject(new voMessage(Convert.ToString(jResult["result"] + ""), "info")));
                }
                if (autoDetectComForm != null)
                {
                    autoDetectComForm.Invoke(new Action(() => autoDetectComForm.Close()));
                }
                LoadFingers();
            }
            catch (Exception ex)
            {
                handleException(ex, "Vingerscan_AddRecord");
            }
        }

        private async Task SignalR_Start(string hardwareId)
        {
            try
            {
                if (hubConnection != null) await hubConnection.DisposeAsync().ConfigureAwait(false);
                hubConnection = new HubConnectionBuilder()
                    .WithUrl(Functions.apiUrl + "shellhub?hardwareId=" + hardwareId)
                    .WithAutomaticReconnect()
                    .Build();
                hubConnection.On<string>("messageReceived", message => BeginInvoke(new Action(() => messageReceived(message))));
                await hubConnection.StartAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                handleException(ex, "SignalR_Start");
            }
        }

        private void SignalR_Say(string message)
        {
            try
            {
                hubConnection.SendAsync("Say", message).Wait();
            }
            catch (Exception ex)
            {
                handleException(ex, "SignalR_Say");
            }
        }

        private void StartQReader()
        {
            try
            {
                qrscreen = new QRScreen(SendMessageToVO);
                qrscreen.Show();
            }
            catch (Exception ex)
            {
                handleException(ex, "StartQReader");
            }
        }

        private void scanAttachment(int attachmentId)
        {
            try
            {
                foreach (Image page in WIAScanner.Scan())
                {
                    using (page)
                    using (MemoryStream stream = new MemoryStream())
                    {
                        page.Save(stream, ImageFormat.Jpeg);
                        SendMessageToVO("NewAttachment|" + attachmentId + "|" + Convert.ToBase64String(stream.ToArray()));
                    }
                }
            }
            catch (Exception ex)
            {
                handleException(ex, "scanAttachment");
                SendMessageToVO("voMessage:" + JsonConvert.SerializeObject(new voMessage(ex.Message, "error")));
            }
        }

        private int layoutcount()
        {
            int count = 0;
            while (settings.Root.Element(count == 0 ? "Magneetkaart" : "Magneetkaart" + (count + 1)) != null)
            {
                count++;
            }
            return count;
        }

        private void GetDefaults(string layout)
        {
            try
            {
                XElement element = SettingsXml.Element(settings, "Magneetkaart" + layout);
                // De standaardwaarden zijn die van een nieuwe layout in SettingsPrintMagneetkaartForm
                Func<string, string> text = name => Functions.TryGetAddElementValue(element, name, SettingsPrintMagneetkaartForm.Standaard(name));
                Func<string, int> number = name => int.TryParse(text(name), out int result) ? result : int.Parse(SettingsPrintMagneetkaartForm.Standaard(name));
                Func<string, bool> flag = name => bool.TryParse(text(name), out bool result) && result;

                MKfontName = text("fontName");
                MKfontSize = number("fontSize");
                MKfontB = flag("fontB");
                MKfontU = flag("fontU");
                MKfontI = flag("fontI");
                MKfontS = flag("fontS");
                MKfontColorA = number("fontColorA");
                MKfontColorR = number("fontColorR");
                MKfontColorG = number("fontColorG");
                MKfontColorB = number("fontColorB");
                MKleft = number("left");
                MKtop = number("top");
                MKwidth = number("width");
                MKheight = number("height");
                MKbackground = text("background");
                MKshowName = text("showName");
                MKnaamX = number("naamX");
                MKnaamY = number("naamY");
                MKshowAddress = flag("showAddress");
                MKadresX = number("adresX");
                MKadresY = number("adresY");
                MKshowPCCity = flag("showPCCity");
                MKpcwoonplaatsX = number("pcwoonplaatsX");
                MKpcwoonplaatsY = number("pcwoonplaatsY");
                MKshowLastname = flag("showLastname");
                MKachternaamX = number("achternaamX");
                MKachternaamY = number("achternaamY");
                MKshowBirthday = flag("showBirthday");
                MKgebdatumX = number("gebdatumX");
                MKgebdatumY = number("gebdatumY");
                MKshowCode = flag("showCode");
                MKnummerX = number("nummerX");
                MKnummerY = number("nummerY");
                MKshowPrefix = flag("showPrefix");
                MKtussenX = number("tussenX");
                MKtussenY = number("tussenY");
                MKshowFirstname = flag("showFirstname");
                MKvoornaamX = number("voornaamX");
                MKvoornaamY = number("voornaamY");
                MKshowPhoto = flag("showPhoto");
                MKfotoX = number("fotoX");
                MKfotoY = number("fotoY");
                MKfotoW = number("fotoW");
                MKfotoH = number("fotoH");
                MKshowBarcode = flag("showBarcode");
                MKbarcodeX = number("barcodeX");
                MKbarcodeY = number("barcodeY");
                MKbarcodeW = number("barcodeW");
                MKbarcodeH = number("barcodeH");
                MKshowQR = flag("showQR");
                MKqrX = number("qrX");
                MKqrY = number("qrY");
                MKqrW = number("qrW");
                MKqrH = number("qrH");
            }
            catch (Exception ex)
            {
                handleException(ex, "GetDefaults");
            }
        }

        private Bitmap ConvertTo16bpp(Image image)
        {
            Bitmap bitmap = new Bitmap(image.Width, image.Height, PixelFormat.Format16bppRgb555);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height));
            }
            return bitmap;
        }

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags);

        private void MoveWindowToMonitor(IntPtr windowHandle, int monitor)
        {
            Rectangle bounds = Screen.AllScreens[monitor].Bounds;
            SetWindowPos(windowHandle, IntPtr.Zero, bounds.Left, bounds.Top, bounds.Width, bounds.Height, 0x0004 | 0x0040);
        }

        private DialogResult message(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon = MessageBoxIcon.None, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            return MessageBox.Show(text, caption, buttons, icon, defaultButton);
        }

        private void LogIt(string text)
        {
            try
            {
                File.AppendAllText(Application.StartupPath + "\\LorsaVex.log", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }

        private void handleException(Exception ex, string where)
        {
            LogIt(where + ": " + ex);
            SentrySdk.CaptureException(ex);
        }
    }
}
