using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Neurotec.Biometrics;
using Neurotec.DeviceManager;
using Neurotec.Images;
using System.Windows.Forms;
using Xunit;

namespace PelriDor.Tests
{
    // The finger path as MainForm walks it, on the stand-in scanner and engine (stubs/NeurotecEngine).
    public class NeurotecTests
    {
        private const int Size = 256;

        // A ridge pattern like a finger: confocal ellipses round two foci chosen by the seed; noise > 0 adds grain.
        internal static byte[] Finger(int seed, int noise)
        {
            Random foci = new Random(seed), grain = new Random(seed + 1000);
            double x1 = foci.Next(Size), y1 = foci.Next(Size), x2 = foci.Next(Size), y2 = foci.Next(Size);
            byte[] pixels = new byte[Size * Size];
            for (int y = 0; y < Size; y++)
                for (int x = 0; x < Size; x++)
                {
                    double r = Math.Sqrt((x - x1) * (x - x1) + (y - y1) * (y - y1)) + Math.Sqrt((x - x2) * (x - x2) + (y - y2) * (y - y2));
                    double v = 128 + 90 * Math.Sin(r * Math.PI / 9) + (noise > 0 ? grain.Next(-noise, noise + 1) : 0);
                    pixels[y * Size + x] = (byte)Math.Max(0, Math.Min(255, v));
                }
            return pixels;
        }

        // The image as the stand-in scanner reads it: an 8-bit PGM (P5).
        internal static byte[] Pgm(byte[] pixels)
        {
            return System.Text.Encoding.ASCII.GetBytes("P5\n" + Size + " " + Size + "\n255\n").Concat(pixels).ToArray();
        }

        // Lays the images on the stand-in scanner one by one and returns clones of what ImageScanned delivered.
        private static List<NGrayscaleImage> Scan(params byte[][] fingers)
        {
            string dir = Path.Combine(Path.GetTempPath(), "fingers-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("STANDIN_FINGER_DIR", dir);
            for (int i = 0; i < fingers.Length; i++)
            {
                string tmp = Path.Combine(dir, i + ".tmp");
                File.WriteAllBytes(tmp, Pgm(fingers[i]));
                File.Move(tmp, Path.Combine(dir, i.ToString("D2") + ".pgm"));
            }

            List<NGrayscaleImage> scanned = new List<NGrayscaleImage>();
            int placed = 0;
            using (ManualResetEvent done = new ManualResetEvent(false))
            using (FPScannerMan scannerMan = new FPScannerMan(null))
            {
                Assert.Single(scannerMan.Scanners);
                FPScanner scanner = scannerMan.Scanners[0];
                Assert.Equal("Stand-in scanner (SN1)", scanner.Id);
                scanner.FingerPlaced += (s, e) => placed++;
                scanner.ImageScanned += (s, ea) =>
                {
                    scanned.Add((NGrayscaleImage)ea.Image.Clone());
                    if (scanned.Count == fingers.Length) done.Set();
                };
                scanner.StartCapturing();
                Assert.True(done.WaitOne(20000), "the scanner delivered " + scanned.Count + " of " + fingers.Length + " fingers");
                scanner.StopCapturing();
            }
            Assert.Equal(fingers.Length, placed);
            Shell.Until(() => Directory.GetFiles(dir).Length == 0);
            Directory.Delete(dir);
            return scanned;
        }

        private static NFRecord Extract(NGrayscaleImage image, out NfeExtractionStatus status)
        {
            return new NFExtractor().Extract(image, NFPosition.Unknown, NFImpressionType.LiveScanPlain, out status);
        }

        [Fact]
        public void ScannedFingerIsFoundAmongOthersAndNotADifferentOne()
        {
            List<NGrayscaleImage> images = Scan(Finger(1, 0), Finger(2, 0), Finger(3, 0), Finger(2, 25), Finger(4, 0));

            byte[] pixels = new byte[Size * Size];
            System.Runtime.InteropServices.Marshal.Copy(images[1].Pixels, pixels, 0, pixels.Length);
            Assert.Equal(Finger(2, 0), pixels);
            using (System.Drawing.Bitmap bitmap = images[1].ToBitmap())
            {
                Assert.Equal(Size, bitmap.Width);
                Assert.Equal(Finger(2, 0)[Size + 5], bitmap.GetPixel(5, 1).R);
            }

            List<byte[]> known = new List<byte[]>();
            for (int i = 0; i < 3; i++)
            {
                NfeExtractionStatus status;
                known.Add(Extract(images[i], out status).Save());
                Assert.Equal(NfeExtractionStatus.TemplateCreated, status);
            }

            NFMatcher matcher = new NFMatcher();
            int[] Identify(NGrayscaleImage probe)
            {
                NfeExtractionStatus status;
                NFRecord template = Extract(probe, out status);
                Assert.Equal(NfeExtractionStatus.TemplateCreated, status);
                int[] scores = new int[known.Count];
                matcher.IdentifyStart(template.Save());
                for (int i = 0; i < known.Count; i++) scores[i] = matcher.IdentifyNext(known[i]);
                matcher.IdentifyEnd();
                return scores;
            }

            int[] same = Identify(images[3]);
            Assert.True(same[1] > 0, "same finger scored " + same[1]);
            Assert.Equal(0, same[0]);
            Assert.Equal(0, same[2]);
            Assert.Equal(new[] { 0, 0, 0 }, Identify(images[4]));
        }

        // MainForm hands itself to FPScannerMan: the events run on its thread, and closing it (UpdateForced, exit)
        // disposes the manager on that thread while a scan may be waiting for it.
        [Fact]
        public void ScannerEventsRunOnTheFormsThread_AndItCanDisposeTheManagerWhileAScanWaitsForIt()
        {
            string dir = Path.Combine(Path.GetTempPath(), "fingers-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("STANDIN_FINGER_DIR", dir);
            Control form = null;
            var ready = new ManualResetEvent(false);
            var ui = new Thread(() => { form = new Control(); form.CreateControl(); ready.Set(); Application.Run(); }) { IsBackground = true };
            ui.Start();
            ready.WaitOne();
            var capturingOn = new List<Thread>();
            var placedOn = new List<Thread>();
            var disposed = new ManualResetEvent(false);
            FPScannerMan scannerMan = new FPScannerMan(form);
            FPScanner scanner = scannerMan.Scanners[0];
            scanner.IsCapturingChanged += (s, e) => capturingOn.Add(Thread.CurrentThread);
            scanner.FingerPlaced += (s, e) => placedOn.Add(Thread.CurrentThread);
            scanner.StartCapturing();
            Shell.Until(() => capturingOn.Count == 1);
            Assert.Same(ui, capturingOn[0]);

            var go = new ManualResetEvent(false);
            form.BeginInvoke(new Action(() => { go.WaitOne(); scannerMan.Dispose(); disposed.Set(); }));
            File.WriteAllBytes(Path.Combine(dir, "00.tmp"), Pgm(Finger(1, 0)));
            File.Move(Path.Combine(dir, "00.tmp"), Path.Combine(dir, "00.pgm"));
            Thread.Sleep(1000); // the scan now waits for the form's thread
            go.Set();
            try
            {
                Assert.True(disposed.WaitOne(10000), "the manager's Dispose waited for the scan that waits for it");
                Shell.Until(() => placedOn.Count == 1);
                Assert.Same(ui, placedOn[0]);
            }
            finally
            {
                form.BeginInvoke(new Action(Application.ExitThread));
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void BlankImageGivesObjectNotFound()
        {
            byte[] blank = new byte[Size * Size];
            for (int i = 0; i < blank.Length; i++) blank[i] = 200;
            NGrayscaleImage image = Scan(blank)[0];

            NfeExtractionStatus status;
            Assert.Null(Extract(image, out status));
            Assert.Equal(NfeExtractionStatus.ObjectNotFound, status);
        }
    }
}
