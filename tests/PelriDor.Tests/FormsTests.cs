using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using LorsaVex.Shell;
using LorsaVex.Shell.Forms;
using LorsaVex.Shell.Forms_Settings;
using Neurotec.DeviceManager;
using Xunit;

namespace PelriDor.Tests
{
    // De schermen schrijven settings.xml naast het programma (Application.StartupPath + "\\settings.xml"),
    // dus deze tests lopen na elkaar, in de collectie van iedereen die dat bestand gebruikt.
    // Ze hebben een X-display nodig (DISPLAY, Xvfb).
    [Collection("settings.xml")]
    public class FormsTests : IDisposable
    {
        private static readonly string settingFile = Application.StartupPath + "\\settings.xml";
        private readonly string frameDir = Path.Combine(Path.GetTempPath(), "formstests-webcam-" + Guid.NewGuid().ToString("N"));

        public FormsTests()
        {
            File.Delete(settingFile);
            Directory.CreateDirectory(frameDir);
            Environment.SetEnvironmentVariable("STANDIN_WEBCAM_DIR", frameDir);
        }

        public void Dispose()
        {
            File.Delete(settingFile);
            Directory.Delete(frameDir, true);
            Environment.SetEnvironmentVariable("STANDIN_WEBCAM_DIR", null);
        }

        private static T Control<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        private static void Pump(Func<bool> until)
        {
            for (int i = 0; i < 250 && !until(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        private static XElement Root()
        {
            using (var stream = File.OpenRead(settingFile)) return XDocument.Load(stream).Root;
        }

        [Fact]
        public void DevicesForm_SavesReadersAsLoadSettingsReadsThem_AndTakesTheScannerSerialOnlyForAVingerReader()
        {
            string fingerDir = Path.Combine(frameDir, "fingers");
            Directory.CreateDirectory(fingerDir);
            Environment.SetEnvironmentVariable("STANDIN_FINGER_DIR", fingerDir);
            var form = new SettingsDevicesForm();
            form.ShowTourniquet(true);
            form.Show();
            var grid = Control<DataGridView>(form, "dataGridViewReaders");
            grid.Rows.Add("Magneet", "COM3", "9600", "Even", "7", "1.5", "K1", "Pasje", true, false, true, "", "COM5");
            grid.Rows.Add("Vinger", "", "", "None", "8", "1", "", "", false, false, true, "", "");
            using (var scannerMan = new FPScannerMan(null))
            {
                FPScanner scanner = scannerMan.Scanners[0];
                grid.CurrentCell = grid.Rows[0].Cells[0];
                Assert.False(form.Vingerscanner_Finger_Placed(scanner, EventArgs.Empty));

                // een vinger op de stand-in scanner; het event komt van de thread van de scanner
                grid.CurrentCell = grid.Rows[1].Cells[0];
                bool? handled = null;
                scanner.FingerPlaced += (s, e) => handled = form.Vingerscanner_Finger_Placed(s, e);
                scanner.StartCapturing();
                File.WriteAllBytes(Path.Combine(fingerDir, "finger.tmp"), System.Text.Encoding.ASCII.GetBytes("P5\n8 8\n255\n").Concat(new byte[64]).ToArray());
                File.Move(Path.Combine(fingerDir, "finger.tmp"), Path.Combine(fingerDir, "finger.pgm"));
                Pump(() => handled != null);
                scanner.StopCapturing();
                Assert.True(handled);
            }
            Environment.SetEnvironmentVariable("STANDIN_FINGER_DIR", null);
            Control<Button>(form, "buttonOpslaan").PerformClick();

            var readers = Root().Element("Readers").Elements("Reader").ToList();
            Assert.Equal(2, readers.Count);
            var magneet = readers[0];
            Assert.Equal(new[] { "Magneet", "COM3", "9600", "Even", "7", "1.5", "K1", "Pasje", "1", "0", "1", "", "COM5" },
                new[] { "Type", "Comport", "Baudrate", "Parity", "Databits", "Stopbits", "Code", "TextOnButton", "ControleBalie", "ControleKassa", "ControleToekennen", "Vingerscanner", "Tourniquet" }
                    .Select(name => magneet.Element(name).Value));
            // zoals ScanFinger de toegestane vingerscanners zoekt; de stand-in scanner heet "Stand-in scanner (SN1)"
            var readersVinger = readers.Where(reader => reader.Element("Type").Value == "Vinger").Where(reader => reader.Element("ControleToekennen").Value == "1").Select(reader => reader.Element("Vingerscanner").Value).ToList();
            Assert.Equal(new List<string> { "SN1" }, readersVinger);
        }

        [Fact]
        public void TourniquetPinCashdrawerAndPrinterForms_SaveWhatMainFormReads_WithoutLosingEachOther()
        {
            var tourniquets = new SettingsTourniquetForm();
            tourniquets.Show();
            var grid = Control<DataGridView>(tourniquets, "dataGridViewTourniquets");
            grid.Rows.Add("COM5", "Ingang", true, "3", false);
            grid.Rows.Add("COM6", "Uitgang", false, "2", true);
            Control<Button>(tourniquets, "buttonOpslaan").PerformClick();

            var pin = new SettingsPinForm();
            pin.Show();
            Control<CheckBox>(pin, "checkBoxPresent").Checked = true;
            Control<TextBox>(pin, "textBoxComport").Text = "COM7";
            Control<NumericUpDown>(pin, "numericUpDownTimeOut").Value = 30;
            Control<Button>(pin, "buttonOpslaan").PerformClick();

            var cashdrawer = new SettingsCashdrawerForm();
            cashdrawer.Show();
            Control<CheckBox>(cashdrawer, "checkBoxPresent").Checked = true;
            Control<Button>(cashdrawer, "buttonOpslaan").PerformClick();

            var printers = new SettingsPrintersForm();
            printers.Show();
            Control<ComboBox>(printers, "comboBoxPrinter").Text = "PDF";
            Control<TextBox>(printers, "textBoxPaperName").Text = "Bon";
            Control<NumericUpDown>(printers, "numericUpDownPaperWidth").Value = 315;
            Control<NumericUpDown>(printers, "numericUpDownPaperHeight").Value = 1100;
            Control<Button>(printers, "buttonOpslaan").PerformClick();

            var root = Root();
            // zoals openTourniquet en TourniquetOpen ze lezen
            var list = root.Element("Tourniquets").Elements("Tourniquet").ToList();
            Assert.Equal(new[] { "COM5", "COM6" }, list.Select(t => t.Element("Comport").Value));
            Assert.Equal(new[] { "Ingang|1|3|0", "Uitgang|0|2|1" },
                list.Select(t => string.Join("|", t.Element("Description").Value, t.Element("IsUSB").Value, t.Element("SignalLength").Value, t.Element("CheckOpen").Value)));
            // zoals GetShellVariables en Pin<n> ze lezen
            Assert.Equal("TRUE", root.Element("Pin").Element("Present").Value);
            Assert.Equal("COM7", root.Element("Pin").Element("Comport").Value);
            Assert.Equal(30m, decimal.Parse(root.Element("Pin").Element("TimeOut").Value));
            // kassalade en bonprinter delen het element CashDrawer
            var drawer = root.Element("CashDrawer");
            Assert.Equal(new[] { "YES", "NO", "PDF", "Bon", "315", "1100" },
                new[] { "CashDrawerPresent", "CashDrawerOpenByPayment", "CashDrawerPrinterID", "CashDrawerPrinterPaperName", "CashDrawerPrinterPaperWidth", "CashDrawerPrinterPaperHeight" }
                    .Select(name => drawer.Element(name).Value));
        }

        [Fact]
        public void MagneetkaartForm_KeepsEditsPerLayout_WithGetDefaultsNames()
        {
            var form = new SettingsPrintMagneetkaartForm();
            form.Show();
            var layouts = Control<ComboBox>(form, "comboBoxLayout");
            Assert.Equal("Magneetkaart", layouts.SelectedItem);
            var grid = Control<DataGridView>(form, "dataGridViewWaarden");
            Func<string, DataGridViewCell> waarde = naam => grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == naam).Cells[1];
            waarde("showQR").Value = "True";
            waarde("qrX").Value = "12";
            waarde("showName").Value = "ILF";
            Control<CheckBox>(form, "checkBoxShowButton").Checked = true;

            Control<Button>(form, "buttonNieuweLayout").PerformClick();
            Assert.Equal("Magneetkaart2", layouts.SelectedItem);
            Assert.Equal("False", waarde("showQR").Value);
            Control<Button>(form, "buttonOpslaan").PerformClick();

            var root = Root();
            var layout = root.Element("Magneetkaart");
            Assert.Equal("True", layout.Element("showQR").Value);
            Assert.Equal(12, int.Parse(layout.Element("qrX").Value));
            Assert.Equal("ILF", layout.Element("showName").Value);
            Assert.True(bool.Parse(layout.Element("ShowButton").Value));
            Assert.Equal(new[] { "Arial", "10", "255", "342", "216", "50" },
                new[] { "fontName", "fontSize", "fontColorA", "width", "height", "qrW" }.Select(name => layout.Element(name).Value));
            Assert.False(bool.Parse(root.Element("Magneetkaart2").Element("showQR").Value));
        }

        [Fact]
        public void QRScreen_SendsEachCodeOnceWhileItStaysInView()
        {
            var writer = new ZXing.BarcodeWriter { Format = ZXing.BarcodeFormat.QR_CODE };
            writer.Options.Width = 200;
            writer.Options.Height = 200;
            using (Bitmap qr = writer.Write("LID-4711")) qr.Save(Path.Combine(frameDir, "a.png"), ImageFormat.Png);
            var sent = new List<string>();
            var form = new QRScreen(sent.Add);
            form.Show();
            var started = DateTime.Now;
            Pump(() => (DateTime.Now - started).TotalMilliseconds > 1500);
            form.quit();

            Assert.Equal(new[] { "CardEnter{\"cardnr\":\"LID-4711\"}" }, sent);
        }
    }
}
