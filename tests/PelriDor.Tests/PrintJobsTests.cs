using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace PelriDor.Tests
{
    // Printing goes to the CUPS queue "PDF" (cups-pdf writes ~/PDF/*.pdf of the user printing), the cash
    // drawer pulse to the winspool stand-in ($STANDIN_SPOOL_DIR), the update comes from the VO stand-in's update/.
    [Collection("settings.xml")]
    public class PrintJobsTests
    {
        const string Bonprinter = "<CashDrawer><CashDrawerPrinterID>PDF</CashDrawerPrinterID></CashDrawer>";
        const string License = "\"LicenseName\":\"Sportcentrum\",\"LicenseAddress\":\"Baan 1\",\"LicenseZip\":\"1234 AB\",\"LicensePlace\":\"Plaats\",\"PaymentDate\":\"2024-05-01T14:30:00\",";

        // Sends the message and returns the text of the PDF it printed, spaces run together.
        static string Pdf(Shell shell, string message)
        {
            DirectoryInfo dir = new DirectoryInfo(Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF"));
            Func<FileInfo> newest = () => { dir.Refresh(); return dir.Exists ? dir.GetFiles("*.pdf").OrderBy(f => f.LastWriteTimeUtc).LastOrDefault() : null; };
            DateTime before = newest()?.LastWriteTimeUtc ?? DateTime.MinValue;
            shell.Send(message);
            Shell.Until(() => newest()?.LastWriteTimeUtc > before && Run("lpstat", "-o PDF") == "", 30);
            return Regex.Replace(Run("pdftotext", "-layout \"" + newest().FullName + "\" -"), @"\s+", " ");
        }

        static string Run(string file, string args)
        {
            var process = Process.Start(new ProcessStartInfo(file, args) { RedirectStandardOutput = true, UseShellExecute = false });
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output.Trim();
        }

        [Fact]
        public void Receipts_ComeOutWithTheirTotalsAndVatLines()
        {
            using (var shell = new Shell(Bonprinter))
            {
                string payment = Pdf(shell, "PrintPayment{" + License + "\"PaymentAmount\":121.00,\"PaymentDescription\":\"Abonnement\",\"PaymentTax\":21,\"MemberName\":\"Jan de Vries\"}");
                Assert.Contains("Jan de Vries 01-05-2024 14:30 Omschrijving Totaal Abonnement 121.00 Totaal 121.00 Bruto 121.00 BTW 21 % 21.00 Netto 100.00", payment);

                string ticket = Pdf(shell, "PrintCashregisterTicket{" + License + "\"MemberName\":null,\"Articles\":[" +
                    "{\"Amount\":24.20,\"ArticleCount\":2,\"Description\":\"Zwemmen\",\"Tax\":21},{\"Amount\":10.90,\"ArticleCount\":1,\"Description\":\"Drinken\",\"Tax\":9}]}");
                Assert.Contains("2 Zwemmen 12.10 24.20 1 Drinken 10.90 10.90 Totaal: 35.10 Bruto 35.10 BTW 9.00%: 0.90 BTW 21.00%: 4.20 Netto 30.00", ticket);
            }
        }

        [Fact]
        public void OtherPrintJobs_ComeOutOnTheReceiptPrinter()
        {
            using (var shell = new Shell(Bonprinter))
            {
                Assert.Contains("van 01-05-2024 tot 31-05-2024 Omzet: € 1,234.50", Pdf(shell, "PrintCashregisterUitslag{" + License + "\"DateFrom\":\"2024-05-01\",\"DateUntil\":\"2024-05-31\",\"Total\":1234.5}"));
                Assert.Contains("Zwembad 01 May 2024 Jan de Vries Baan 3", Pdf(shell, "PrintLessonTicket{\"Facilityname\":\"Zwembad\",\"EnterDate\":\"2024-05-01T14:30:00\",\"FullName\":\"Jan de Vries\",\"ExtraText\":\"Baan 3\"}"));
                Assert.Contains("Kop Regel twee", Pdf(shell, "PrintBon[\"<b>Kop</b>\",\"----------\",\"Regel twee\"]"));
                Assert.Contains("Omschrijving Totaal 0.00 Totaal 0.00", Pdf(shell, "Test"));
            }
        }

        [Fact]
        public void MagneticCard_PrintsTheMemberFromVo_InTheChosenLayout()
        {
            using (var shell = new Shell("<Magneetkaart><showName>IL</showName></Magneetkaart><Magneetkaart2><PrinterName>PDF</PrinterName><showName>FL</showName>" +
                "<showAddress>True</showAddress><adresY>40</adresY><showCode>True</showCode><nummerY>80</nummerY></Magneetkaart2>"))
            {
                Assert.Contains("Jan de Vries Dorpsstraat 1 L1001", Pdf(shell, "PrintMagneticCardlayout2|6f1c2a1e-0b7d-4c51-9a3e-2d4f5b6c7d01"));
                Assert.Contains(Shell.Calls(), c => (string)c["path"] == "/vo/Member/GetTempGuid" && ((string)c["body"]).Contains("6f1c2a1e-0b7d-4c51-9a3e-2d4f5b6c7d01"));
                shell.Send("PrintMagneticCard42");
                Shell.Until(() => Shell.Calls().Any(c => (string)c["path"] == "/vo/Member/GetTempGuid" && ((string)c["body"]).Contains("\"42\"")));
            }
        }

        [Fact]
        public void NoReceiptPrinterChosen_GivesVoItsMessage()
        {
            using (var shell = new Shell(""))
            {
                Assert.Contains("nog geen bonprinter geselecteerd", shell.Ask("PrintCashregisterTicket{\"Articles\":[]}", "voMessage:"));
            }
        }

        [Fact]
        public void CashdrawerOpen_KicksTheDrawer_AndByPaymentOnlyWhenSet()
        {
            string spool = Path.Combine(Path.GetTempPath(), "spool-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(spool);
            Environment.SetEnvironmentVariable("STANDIN_SPOOL_DIR", spool);
            string drawer = "<CashDrawer><CashDrawerPresent>YES</CashDrawerPresent><CashDrawerPrinterID>Bon</CashDrawerPrinterID><CashDrawerOpenByPayment>{0}</CashDrawerOpenByPayment></CashDrawer>";
            using (var shell = new Shell(string.Format(drawer, "NO")))
            {
                shell.Send("CashdrawerOpen");
                shell.Send("CashdrawerOpen1");
                Assert.Equal("CashDrawerConnected", shell.Ask("RequestCashDrawerConnected", "CashDrawer"));
                Assert.Equal(new byte[] { 27, 112, 0, 25, 250 }, File.ReadAllBytes(Path.Combine(spool, "Bon.1.raw")));
                Assert.Single(Directory.GetFiles(spool));

                File.WriteAllText(Shell.SettingFile, $"<PartnerSettings><General><HardwareId>{shell.HardwareId}</HardwareId></General>{string.Format(drawer, "YES")}</PartnerSettings>");
                shell.Ask("RequestCashDrawerConnected", "CashDrawer");
                shell.Send("CashdrawerOpen1");
                Shell.Until(() => File.Exists(Path.Combine(spool, "Bon.2.raw")));
            }
            Directory.Delete(spool, true);
        }

        [Fact]
        public void CashdrawerOpen_WithoutDrawer_TellsVo()
        {
            using (var shell = new Shell(""))
            {
                Assert.Equal("U heeft geen kassalade ingesteld. Doe dit bij instellingen -> Kassalade", shell.Ask("CashdrawerOpen", "U heeft"));
            }
        }

        // PelriDor.exe runs from a copy of its folder (the update moves the running exe aside), version 1.0.0.0,
        // started from the folder above it.
        [Fact]
        public void CheckUpdateShell_UnpacksANewerVersionBesideTheProgram_AndLeavesTheSameVersion()
        {
            string update = Environment.GetEnvironmentVariable("STANDIN_UPDATE_DIR") ?? Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/VoServer/update"));
            string versionFile = Path.Combine(update, "LorsaVexTestVersion.txt"), zip = Path.Combine(update, "LorsaVexMetHardware.zip");
            string version = File.ReadAllText(versionFile);
            string root = Path.Combine(Path.GetTempPath(), "update-" + Guid.NewGuid().ToString("N")), app = Path.Combine(root, "app");
            Directory.CreateDirectory(app);
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory)) File.Copy(file, Path.Combine(app, Path.GetFileName(file)));
            string hardwareId = Guid.NewGuid().ToString();
            File.WriteAllText(app + "\\settings.xml", $"<PartnerSettings><General><HardwareId>{hardwareId}</HardwareId></General></PartnerSettings>");
            using (var zipFile = new Ionic.Zip.ZipFile())
            {
                zipFile.AddEntry("LEESMIJ.txt", "nieuw");
                zipFile.AddEntry("LorsaVexMetHardware_Test.exe", "nieuwe versie");
                zipFile.Save(zip);
            }
            File.WriteAllText(Path.Combine(app, "LEESMIJ.txt"), "oud");
            var program = Process.Start(new ProcessStartInfo("mono", "app/PelriDor.exe -noBrowser") { WorkingDirectory = root, UseShellExecute = false });
            var client = new WebClient();
            Func<string, bool> ask = message => { int before = Shell.Said(hardwareId).Count; client.UploadString(Shell.Vo + "send/" + hardwareId, message); System.Threading.Thread.Sleep(300); return Shell.Said(hardwareId).Count > before; };
            try
            {
                Shell.Until(() => ask("IsShellConnected?"), 60);
                File.WriteAllText(versionFile, version + "\r\n");
                ask("CheckUpdateShell" + version);
                Shell.Until(() => ask("IsShellConnected?"));
                Assert.False(File.Exists(Path.Combine(app, "LorsaVexMetHardware_Test.exe")));
                Assert.True(File.Exists(Path.Combine(app, "PelriDor.exe")));

                File.WriteAllText(versionFile, "1.0.0.1");
                ask("CheckUpdateShell1.0.0.1");
                Shell.Until(() => File.Exists(Path.Combine(app, "LorsaVexMetHardware_Test.exe")));
                Assert.Equal("nieuwe versie", File.ReadAllText(Path.Combine(app, "LorsaVexMetHardware_Test.exe")));
                Assert.Equal("nieuw", File.ReadAllText(Path.Combine(app, "LEESMIJ.txt")));
                Assert.True(File.Exists(app + "\\PelriDor." + version + ".exe"));
            }
            finally
            {
                program.Kill();
                File.WriteAllText(versionFile, version);
                File.Delete(zip);
                Directory.Delete(root, true);
            }
        }
    }
}
