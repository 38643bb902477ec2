// Stand-in for the WebCam_Capture library (WebCamCapture, a webcam grabbed through the Windows
// capture driver). There is no webcam here: the frames are the image files in the folder that
// STANDIN_WEBCAM_DIR names, in name order, over and over; no frames when it is unset or empty.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace WebCam_Capture
{
    public delegate void WebCamEventHandler(object source, WebcamEventArgs e);

    public class WebcamEventArgs : EventArgs
    {
        public Image WebCamImage { get; set; }
    }

    public class WebCamCapture : IDisposable
    {
        private static readonly string[] imageExtensions = { ".jpg", ".jpeg", ".png", ".bmp", ".gif" };
        private readonly System.Threading.Timer timer;
        private string[] frames = new string[0];
        private int frameIndex;

        public event WebCamEventHandler ImageCaptured;

        public int TimeToCapture_milliseconds { get; set; } = 100;

        public WebCamCapture()
        {
            // A Forms Timer never ticks under Mono while the program's main form is hidden: tick through a control of this thread
            Control invoker = new Control();
            invoker.CreateControl();
            timer = new System.Threading.Timer(state => invoker.BeginInvoke(new EventHandler(Timer_Tick), this, EventArgs.Empty));
        }

        private static string FrameDir
        {
            get { return Environment.GetEnvironmentVariable("STANDIN_WEBCAM_DIR") ?? ""; }
        }

        public void Start(ulong frameNumber)
        {
            frames = Directory.Exists(FrameDir)
                ? Directory.GetFiles(FrameDir).Where(f => imageExtensions.Contains(Path.GetExtension(f).ToLowerInvariant())).OrderBy(f => f, StringComparer.Ordinal).ToArray()
                : new string[0];
            frameIndex = 0;
            timer.Change(0, Math.Max(1, TimeToCapture_milliseconds));
        }

        public void Stop()
        {
            frames = new string[0];
            timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
        }

        public void Settings()
        {
            MessageBox.Show("Webcam (stand-in): de beelden komen uit de map '" + FrameDir + "' (STANDIN_WEBCAM_DIR).", "Webcam instellingen");
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            if (frames.Length == 0 || ImageCaptured == null) return;
            Bitmap frame;
            using (var image = Image.FromFile(frames[frameIndex]))
            {
                frame = new Bitmap(image);
            }
            frameIndex = (frameIndex + 1) % frames.Length;
            ImageCaptured(this, new WebcamEventArgs { WebCamImage = frame });
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
