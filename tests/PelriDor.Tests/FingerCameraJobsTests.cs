using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LorsaVex.Shell;
using LorsaVex.Shell.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PelriDor.Tests
{
    // Jobs 6, 10, 11, 12: finger scanner (entered behind the licence), photo, QR reader, document scan.
    [Collection("settings.xml")]
    public class FingerCameraJobsTests
    {
        private static string NewDir(string variable)
        {
            string dir = Path.Combine(Path.GetTempPath(), variable + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable(variable, dir);
            return dir;
        }

        // A finger for the stand-in scanner (NeurotecTests.Finger; seed 0: blank), as an 8-bit PGM.
        private static void LayFinger(string dir, int seed, int noise = 0)
        {
            byte[] pixels = seed == 0 ? Enumerable.Repeat((byte)200, 256 * 256).ToArray() : NeurotecTests.Finger(seed, noise);
            string tmp = Path.Combine(dir, "finger.tmp");
            File.WriteAllBytes(tmp, NeurotecTests.Pgm(pixels));
            File.Move(tmp, Path.Combine(dir, DateTime.Now.Ticks + ".pgm"));
            Shell.Until(() => Directory.GetFiles(dir).Length == 0);
        }

        private static JToken[] Calls(Shell shell, string path)
        {
            return Shell.Calls().Where(c => (string)c["token"] == shell.HardwareId && ((string)c["path"]).StartsWith(path, StringComparison.OrdinalIgnoreCase)).ToArray();
        }

        [Fact]
        public void Finger_EnrolIdentifyAtDeskRemove()
        {
            string dir = NewDir("STANDIN_FINGER_DIR");
            using (var shell = new Shell("<Readers><Reader><Type>Vinger</Type><Vingerscanner>SN1</Vingerscanner><ControleBalie>1</ControleBalie>" +
                "<ControleKassa>0</ControleKassa><ControleToekennen>1</ControleToekennen></Reader></Readers>"))
            {
                shell.Call("Vingerscan_Init");
                shell.Send("token:" + shell.HardwareId);
                shell.Send("GuidCustomer" + Guid.NewGuid());
                Shell.Until(() => Calls(shell, "/vo/Fingers2").Length == 1);

                shell.Send("ScanFinger5");
                shell.WhenOpen<AutoDetectComForm>();
                LayFinger(dir, 11);
                Shell.Until(() => Calls(shell, "/vo/Fingers2").Length == 2);
                Assert.Equal(5, (int)JObject.Parse((string)Calls(shell, "/vo/Fingers/Add").Single()["body"])["memberId"]);
                Assert.False((bool)shell.Form.Invoke(new Func<bool>(() => Application.OpenForms.OfType<AutoDetectComForm>().Any())));

                shell.Send("BalieActief");
                LayFinger(dir, 12);
                LayFinger(dir, 0);
                LayFinger(dir, 11, 25);
                Shell.Until(() => Calls(shell, "/vo/FingerEntered").Length == 2);
                Assert.Equal(new[] { -1, 5 }, Calls(shell, "/vo/FingerEntered").Select(c => (int)JObject.Parse((string)c["body"])["memberId"]));

                shell.Send("RemoveFinger5");
                Shell.Until(() => Calls(shell, "/vo/Fingers/Remove").Length == 1);
                shell.Send("Shell_Reload_Fingers");
                Shell.Until(() => Calls(shell, "/vo/Fingers2").Length == 3);
                LayFinger(dir, 11);
                Shell.Until(() => Calls(shell, "/vo/FingerEntered").Length == 3);
                Assert.Equal(-1, (int)JObject.Parse((string)Calls(shell, "/vo/FingerEntered")[2]["body"])["memberId"]);
            }
        }

        private static void Frame(string dir, Bitmap bitmap, string name = "frame.png")
        {
            using (bitmap) bitmap.Save(Path.Combine(dir, name), ImageFormat.Png);
        }

        [Fact]
        public void CreatePhoto_SendsTheWebcamFrame()
        {
            Bitmap red = new Bitmap(64, 48);
            using (Graphics g = Graphics.FromImage(red)) g.Clear(Color.Red);
            Frame(NewDir("STANDIN_WEBCAM_DIR"), red);
            using (var shell = new Shell())
            {
                int before = shell.Said().Count;
                shell.Send("CreatePhotoprofiel");
                CreatePhoto form = shell.WhenOpen<CreatePhoto>();
                Shell.Until(() => (bool)form.Invoke(new Func<bool>(() => form.Controls.Find("pictureBoxWebcam", false).OfType<PictureBox>().Single().Image != null)));
                form.Invoke(new Action(() => form.Controls.Find("buttonFotoMaken", false).OfType<Button>().Single().PerformClick()));
                string said = null;
                Shell.Until(() => (said = shell.Said().Skip(before).FirstOrDefault(x => x.StartsWith("NewPhoto|"))) != null);
                Assert.StartsWith("NewPhoto|profiel|", said);
                using (var photo = new Bitmap(new MemoryStream(Convert.FromBase64String(said.Split('|')[2]))))
                {
                    Assert.Equal(new Size(64, 48), photo.Size);
                    Assert.True(photo.GetPixel(10, 10).R > 200 && photo.GetPixel(10, 10).G < 50);
                }
            }
        }

        [Fact]
        public void StartQReader_SendsTheCodeAsCardEnter_OnceWhileItStaysInView()
        {
            var writer = new ZXing.BarcodeWriter { Format = ZXing.BarcodeFormat.QR_CODE, Options = { Width = 200, Height = 200 } };
            string dir = NewDir("STANDIN_WEBCAM_DIR");
            Frame(dir, writer.Write("555"), "a.png");
            Frame(dir, new Bitmap(200, 200), "b.png"); // a frame in which the code is not read
            using (var shell = new Shell())
            {
                int before = shell.Said().Count;
                Assert.Equal("CardEnter{\"cardnr\":\"555\"}", shell.Ask("StartQReader", "CardEnter"));
                System.Threading.Thread.Sleep(2000);
                Assert.Single(shell.Said().Skip(before), x => x.StartsWith("CardEnter"));
                shell.CloseWhenOpen<QRScreen>();
            }
        }

        [Fact]
        public void ScanAttachment_SendsEveryPage()
        {
            string dir = NewDir("STANDIN_WIA_DIR");
            for (int i = 1; i <= 2; i++) Frame(dir, new Bitmap(40 * i, 30), "page" + i + ".png");
            using (var shell = new Shell())
            {
                int before = shell.Said().Count;
                shell.Send("scanAttachment7");
                Shell.Until(() => shell.Said().Skip(before).Count(x => x.StartsWith("NewAttachment|7|")) == 2);
                Assert.Empty(Directory.GetFiles(dir));
            }
        }
    }
}
