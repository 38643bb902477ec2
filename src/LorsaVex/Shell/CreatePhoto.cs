using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using WebCam_Capture;

namespace LorsaVex.Shell
{
    // Webcambeeld; "Foto maken" neemt het beeld van dat moment als base64 JPEG
    public partial class CreatePhoto : Form
    {
        private readonly WebCamCapture webcam = new WebCamCapture();

        public string Base64EncodedImage { get; private set; }

        public CreatePhoto()
        {
            InitializeComponent();
            webcam.ImageCaptured += Webcam_ImageCaptured;
        }

        private void CreatePhoto_Load(object sender, EventArgs e)
        {
            // MainForm opent het scherm met Size (0,0)
            ClientSize = new Size(pictureBoxWebcam.Right + pictureBoxWebcam.Left, buttonFotoMaken.Bottom + pictureBoxWebcam.Top);
            webcam.TimeToCapture_milliseconds = 100;
            webcam.Start(0);
        }

        private void Webcam_ImageCaptured(object source, WebcamEventArgs e)
        {
            pictureBoxWebcam.Image?.Dispose();
            pictureBoxWebcam.Image = e.WebCamImage;
        }

        private void buttonFotoMaken_Click(object sender, EventArgs e)
        {
            if (pictureBoxWebcam.Image == null) return;
            using (var stream = new MemoryStream())
            {
                pictureBoxWebcam.Image.Save(stream, ImageFormat.Jpeg);
                Base64EncodedImage = Convert.ToBase64String(stream.ToArray());
            }
            DialogResult = DialogResult.OK;
        }

        private void CreatePhoto_FormClosing(object sender, FormClosingEventArgs e)
        {
            webcam.Stop();
        }
    }
}
