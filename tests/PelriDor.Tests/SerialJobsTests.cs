using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using LorsaVex.Shell;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PelriDor.Tests
{
    // Turnstiles, card readers and the payment terminal on pty pairs (socat, as stubs/serial/ports.sh makes
    // them) in the working folder, where Mono opens "COM7": the program side COM7, the device side COM7.dev.
    [Collection("settings.xml")]
    public class SerialJobsTests : IDisposable
    {
        private readonly List<Process> ports = new List<Process>();

        private FileStream Pty(string port)
        {
            ports.Add(Process.Start("socat", $"pty,rawer,echo=0,link={port} pty,rawer,echo=0,link={port}.dev"));
            Shell.Until(() => File.Exists(port) && File.Exists(port + ".dev"));
            return new FileStream(port + ".dev", FileMode.Open, FileAccess.ReadWrite);
        }

        private static string Read(FileStream device, int count)
        {
            var bytes = new byte[count];
            var read = Task.Run(() => { for (int n = 0; n < count;) n += device.Read(bytes, n, count - n); });
            read.Wait(10000);
            return BitConverter.ToString(bytes);
        }

        // Writes a card number to the reader's device side and calls the handler Mono never raises (off the UI
        // thread, as the DataReceived event would).
        private static void Card(Shell shell, FileStream device, string cardnr)
        {
            var line = System.Text.Encoding.ASCII.GetBytes(cardnr + "\r\n");
            device.Write(line, 0, line.Length);
            device.Flush();
            System.Threading.Thread.Sleep(600);
            var port = shell.Field<List<LorsaVex.Shell.Classes.SerialPortClass>>("lezer").Single().serialPort;
            typeof(MainForm).GetMethod("LezerDataOntvangen", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(shell.Form, new object[] { port, null });
        }

        private const string TwoTurnstiles = "<Tourniquets>" +
            "<Tourniquet><Comport>COM7</Comport><Description>Ingang</Description><IsUSB>1</IsUSB><SignalLength>1</SignalLength></Tourniquet>" +
            "<Tourniquet><Comport>COM8</Comport><Description>Uitgang</Description><IsUSB>1</IsUSB><SignalLength>1</SignalLength></Tourniquet></Tourniquets>";

        private static string Reader(string balie, string toekennen, string tourniquet = "") =>
            "<Readers><Reader><Comport>COM3</Comport><Baudrate>9600</Baudrate><Type>Kaart</Type><Code>K1</Code>" +
            $"<ControleBalie>{balie}</ControleBalie><ControleKassa>0</ControleKassa><ControleToekennen>{toekennen}</ControleToekennen>" +
            $"<Tourniquet>{tourniquet}</Tourniquet></Reader></Readers>";

        [Fact]
        public void TourniquetOpen_UsbTurnstile_GetsOnThenOffAfterSignalLength()
        {
            var device = Pty("COM7");
            using (var shell = new Shell("<Tourniquets><Tourniquet><Comport>COM7</Comport><Description>Ingang</Description><IsUSB>1</IsUSB><SignalLength>1</SignalLength></Tourniquet></Tourniquets>"))
            {
                var watch = Stopwatch.StartNew();
                shell.Send("TourniquetOpen");
                Assert.Equal("FF-01-01", Read(device, 3));
                Assert.Equal("FF-01-00", Read(device, 3));
                Assert.InRange(watch.ElapsedMilliseconds, 900, 5000);
            }
        }

        [Fact]
        public void TourniquetOpen_SerialTurnstile_PulsesWithoutMessage_AndTheShellStays()
        {
            Pty("COM7");
            using (var shell = new Shell("<Tourniquets><Tourniquet><Comport>COM7</Comport><Description>Ingang</Description><IsUSB>0</IsUSB><SignalLength>1</SignalLength></Tourniquet></Tourniquets>"))
            {
                int before = shell.Said().Count;
                shell.Send("TourniquetOpen");
                System.Threading.Thread.Sleep(2000);
                Assert.False(shell.Form.IsDisposed);
                Assert.DoesNotContain(shell.Said().Skip(before), s => s.StartsWith("voMessage"));

                // the turnstile is gone before the pulse ends: VO is told, the shell stays
                before = shell.Said().Count;
                shell.Send("TourniquetOpen");
                System.Threading.Thread.Sleep(300);
                ports.Last().Kill();
                Shell.Until(() => shell.Said().Skip(before).Any(s => s.Contains("maar deze is niet aanwezig")));
                System.Threading.Thread.Sleep(500);
                Assert.False(shell.Form.IsDisposed);
            }
        }

        [Fact]
        public void TwoTurnstiles_VoChooses_AndTourOpenReaderPortOpensItsTurnstile()
        {
            Pty("COM3");
            var exit = Pty("COM8");
            using (var shell = new Shell(TwoTurnstiles + Reader("0", "0", "COM8")))
            {
                // COM7 is not there: VO is told, and the next turnstile still opens
                Assert.Contains("maar deze is niet aanwezig", shell.Ask("TourOpenCOM7", "voMessage:"));
                var choose = JArray.Parse(shell.Ask("TourniquetOpen", "chooseTourniquet|").Substring("chooseTourniquet|".Length));
                Assert.Equal(new[] { "COM7", "COM8" }, choose.Select(t => (string)t["comport"]));
                shell.Send("TourOpenCOM3");
                Assert.Equal("FF-01-01", Read(exit, 3));
            }
        }

        [Fact]
        public void Queue_WithCheckOpen_SecondTurnstileOpensAfterTheFirstCloses()
        {
            var entry = Pty("COM7");
            var exit = Pty("COM8");
            using (var shell = new Shell(TwoTurnstiles.Replace("</SignalLength>", "</SignalLength><CheckOpen>1</CheckOpen>")))
            {
                var watch = Stopwatch.StartNew();
                shell.Send("TourOpenCOM7");
                shell.Send("TourOpenCOM8");
                Assert.Equal("FF-01-01", Read(exit, 3));
                Assert.InRange(watch.ElapsedMilliseconds, 900, 5000);
                Assert.Equal("FF-01-01-FF-01-00", Read(entry, 6));
            }
        }

        [Fact]
        public void DeskReader_KnownCard_CallsCardEntered_AndOpensTheReadersTurnstile()
        {
            var reader = Pty("COM3");
            var exit = Pty("COM8");
            using (var shell = new Shell(TwoTurnstiles + Reader("1", "0", "COM8")))
            {
                Card(shell, reader, "1234567890");
                Assert.Contains(Shell.Calls(), c => (string)c["path"] == "/vo/CardEntered/" && (string)JObject.Parse((string)c["body"])["cardLink"] == "1234567890");
                Assert.Equal("FF-01-01", Read(exit, 3));
            }
        }

        [Fact]
        public void VO_RegisterCard_NewCard_IsLinkedToTheMember()
        {
            var reader = Pty("COM3");
            string cardnr = new Random().Next(100000, 999999).ToString();
            using (var shell = new Shell(Reader("0", "1")))
            {
                int before = shell.Said().Count;
                shell.Send("VO_RegisterCard{\"memberId\":2}");
                Shell.Until(() => shell.Field<AutoDetectComForm>("autoDetectComForm") != null);
                Card(shell, reader, cardnr);
                string said = null;
                Shell.Until(() => (said = shell.Said().Skip(before).FirstOrDefault(s => s.StartsWith("NewCard"))) != null);
                var newCard = JObject.Parse(said.Substring("NewCard".Length));
                Assert.Equal(cardnr, (string)newCard["cardnr"]);
                Assert.Contains(Shell.Calls(), c => (string)c["path"] == "/vo/members/update/" && (string)JObject.Parse((string)c["body"])["cardnr"] == cardnr && (int)JObject.Parse((string)c["body"])["memberId"] == 2);
            }
        }

        [Fact]
        public void OtherReader_SendsCardEnter_AndSearchMemberCashRegister_Too()
        {
            var reader = Pty("COM3");
            using (var shell = new Shell(Reader("0", "0")))
            {
                int before = shell.Said().Count;
                Card(shell, reader, "555");
                Shell.Until(() => shell.Said().Skip(before).Any(s => s.StartsWith("CardEnter")));
                var cardEnter = JObject.Parse(shell.Said().Skip(before).First(s => s.StartsWith("CardEnter")).Substring(9));
                Assert.Equal("555", (string)cardEnter["cardnr"]);
                Assert.Equal("COM3", (string)cardEnter["portName"]);
                shell.Send("SearchMemberCashRegister");
                Shell.Until(() => shell.Field<AutoDetectComForm>("autoDetectComForm") != null);
                Card(shell, reader, "555");
                Shell.Until(() => shell.Said().Skip(before).Count(s => s.StartsWith("CardEnter")) == 2);
                Assert.Null(JObject.Parse(shell.Said().Skip(before).Last(s => s.StartsWith("CardEnter")).Substring(9))["portName"]);
                Shell.Until(() => shell.Field<AutoDetectComForm>("autoDetectComForm") == null);
            }
        }

        [Fact]
        public void TwoReadersOnOnePort_VoGetsItsMessage()
        {
            Pty("COM3");
            using (var shell = new Shell(Reader("0", "0").Replace("</Readers>", "<Reader><Comport>COM3</Comport><Type>Kaart</Type></Reader></Readers>")))
            {
                Assert.Contains("twee lezers ingesteld op COM3", shell.Ask("Login", "voMessage:"));
            }
        }

        [Fact]
        public void Pin_NotPresentAnswersDash_ThenRequestPinConnectedRereadsSettings_AndTheTerminalAnswers()
        {
            Pty("COM5");
            ports.Add(Process.Start("bash", "../../../../../stubs/serial/pinterminal.sh COM5.dev 0"));
            using (var shell = new Shell(""))
            {
                Assert.Equal("PinReady2-", shell.Ask("Pin21250", "PinReady2"));
                File.WriteAllText(Shell.SettingFile, $"<PartnerSettings><General><HardwareId>{shell.HardwareId}</HardwareId></General><Pin><Present>TRUE</Present><Comport>COM5</Comport></Pin></PartnerSettings>");
                shell.Send("RequestPinConnected");
                Assert.Equal("PinReady10", shell.Ask("Pin11250", "PinReady1"));
            }
        }

        public void Dispose()
        {
            foreach (var p in ports) { try { p.Kill(); } catch (Exception) { } p.WaitForExit(); }
            foreach (var f in Directory.GetFiles(".", "COM*")) File.Delete(f);
        }
    }
}
