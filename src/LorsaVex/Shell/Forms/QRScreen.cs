using System;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json;
using WebCam_Capture;
using ZXing;

namespace LorsaVex.Shell.Forms
{
    // Leest QR-codes van de webcam; elke code gaat naar VO zoals een kaart van de overige lezers (CardEnter)
    public partial class QRScreen : Form
    {
        private readonly Action<string> sendMessageToVO;
        private readonly WebCamCapture webcam = new WebCamCapture();
        private readonly BarcodeReader reader = new BarcodeReader();
        private string laatsteCode;
        private DateTime laatsteCodeGezien;

        public QRScreen(Action<string> sendMessageToVO)
        {
            InitializeComponent();
            this.sendMessageToVO = sendMessageToVO;
            reader.Options.PossibleFormats = new[] { BarcodeFormat.QR_CODE };
            webcam.ImageCaptured += Webcam_ImageCaptured;
        }

        private void QRScreen_Load(object sender, EventArgs e)
        {
            webcam.TimeToCapture_milliseconds = 200;
            webcam.Start(0);
        }

        private void Webcam_ImageCaptured(object source, WebcamEventArgs e)
        {
            try
            {
                pictureBoxWebcam.Image?.Dispose();
                pictureBoxWebcam.Image = e.WebCamImage;
                Result result = reader.Decode((Bitmap)e.WebCamImage);
                string code = result?.Text;
                // Dezelfde code niet opnieuw zolang hij in beeld blijft (een beeld zonder code tussendoor telt niet)
                if (code != null && code != laatsteCode)
                {
                    sendMessageToVO("CardEnter" + JsonConvert.SerializeObject(new { cardnr = code }));
                }
                if (code != null)
                {
                    laatsteCode = code;
                    laatsteCodeGezien = DateTime.Now;
                }
                else if (DateTime.Now - laatsteCodeGezien > TimeSpan.FromSeconds(1))
                {
                    laatsteCode = null;
                }
            }
            catch (Exception ex)
            {
                labelStatus.Text = "QR lezen mislukt: " + ex.Message;
            }
        }

        public void quit()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(quit));
                return;
            }
            webcam.Stop();
            Close();
        }

        private void QRScreen_FormClosing(object sender, FormClosingEventArgs e)
        {
            webcam.Stop();
        }
    }
}
