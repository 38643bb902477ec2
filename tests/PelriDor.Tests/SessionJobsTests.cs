using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using LorsaVex.Shell.Classes;
using LorsaVex.Shell.Forms_Settings;
using Xunit;

namespace PelriDor.Tests
{
    // Start and tray menu, session messages, customer screen, settings screens and the log (DESIGN.md jobs 1, 3, 13, 14, 16).
    [Collection("settings.xml")]
    public class SessionJobsTests
    {
        static readonly string Log = Application.StartupPath + "\\LorsaVex.log";

        static string Reader(string type, string port) =>
            $"<Readers><Reader><Type>{type}</Type><Comport>{port}</Comport><Vingerscanner>SN1</Vingerscanner><Baudrate>9600</Baudrate>" +
            "<ControleBalie>1</ControleBalie><ControleKassa>0</ControleKassa><ControleToekennen>0</ControleToekennen><Code>1</Code></Reader></Readers>";

        // A socat pty pair as in stubs/serial: the program opens `port`, the device side is port.dev.
        static Process Pty(string port)
        {
            Process socat = Process.Start("socat", $"pty,rawer,echo=0,link={port} pty,rawer,echo=0,link={port}.dev");
            Shell.Until(() => File.Exists(port));
            return socat;
        }

        // The browser stand-in (stubs/browser/chrome.exe) on PATH for what the program starts; returns its fresh log.
        static string Browser()
        {
            string log = Path.GetTempFileName();
            string stubs = Path.GetFullPath(Path.Combine(Application.StartupPath, "../../../../../stubs/browser"));
            Environment.SetEnvironmentVariable("PATH", stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("STANDIN_BROWSER_LOG", log);
            return log;
        }

        // Ends the browser stand-ins (sleep) that the program started from this process.
        static void CloseBrowsers()
        {
            string self = Process.GetCurrentProcess().Id.ToString();
            foreach (Process p in Process.GetProcesses())
                try { if (p.ProcessName.EndsWith("sleep") && File.ReadAllText($"/proc/{p.Id}/stat").Split(' ')[3] == self) p.Kill(); } catch (Exception) { }
        }

        static void Click(Shell shell, string item) =>
            shell.Form.BeginInvoke(new Action(() => shell.Field<ToolStripMenuItem>(item).PerformClick()));

        static SerialPort Port(Shell shell) => shell.Field<List<SerialPortClass>>("lezer").SingleOrDefault()?.serialPort;

        [Fact]
        public void Start_OpensReader_TrayRestartOpensVO_SettingsAndExit()
        {
            string port = Path.GetTempPath() + "COM3-" + Guid.NewGuid().ToString("N");
            string log = Browser();
            using (Process socat = Pty(port))
            using (var shell = new Shell(Reader("Rfid", port)))
            {
                try
                {
                    var first = Port(shell);
                    Assert.True(first.IsOpen);
                    Click(shell, "restartToolStripMenuItem");
                    Shell.Until(() => File.ReadAllText(log).Contains(Shell.Vo + shell.HardwareId));
                    Assert.False(first.IsOpen);
                    Assert.True(Port(shell)?.IsOpen);
                    int before = shell.Said().Count;
                    shell.Ask("IsShellConnected??", "ShellIsConnected");
                    Thread.Sleep(1000);
                    Assert.Single(shell.Said().Skip(before));
                    Click(shell, "settingsToolStripMenuItem");
                    shell.CloseWhenOpen<SettingsGeneral>();
                    Click(shell, "exitToolStripMenuItem");
                    Shell.Until(() => shell.Form.IsDisposed);
                }
                finally
                {
                    CloseBrowsers();
                    socat.Kill();
                }
            }
        }

        [Fact]
        public void VO_Login_TakesTokenAndKey()
        {
            using (var shell = new Shell())
            {
                shell.Send("VO_Login{\"token\":\"t1\",\"lorsaVexKey\":\"k1\"}");
                Shell.Until(() => shell.Field<string>("lorsaVexKey") == "k1");
                Assert.Equal("t1", shell.Field<string>("token"));
            }
        }

        [Theory]
        [InlineData("token:abc", "token", "abc")]
        [InlineData("lorsaVexKeyK1", "lorsaVexKey", "K1")]
        [InlineData("Customer12", "customerId", "12")]
        [InlineData("BalieActief", "balieActief", "True")]
        public void SessionMessage_SetsItsValue(string message, string field, string value)
        {
            using (var shell = new Shell())
            {
                shell.Send(message);
                Shell.Until(() => Convert.ToString(shell.Field<object>(field)) == value);
            }
        }

        [Fact]
        public void GuidCustomer_LoadsFingersWithToken()
        {
            string token = Guid.NewGuid().ToString();
            using (var shell = new Shell(Reader("Vinger", "")))
            {
                shell.Send("token:" + token);
                shell.Send("GuidCustomer6f1c2a1e-0b7d-4c51-9a3e-2d4f5b6c7d01");
                Shell.Until(() => Shell.Calls().Any(c => (string)c["path"] == "/vo/Fingers2/" && (string)c["token"] == token));
                Assert.Equal(new Guid("6f1c2a1e-0b7d-4c51-9a3e-2d4f5b6c7d01"), shell.Field<Guid?>("customerGuid"));
            }
        }

        [Fact]
        public void Login_ReopensReaders()
        {
            string port = Path.GetTempPath() + "COM3-" + Guid.NewGuid().ToString("N");
            using (Process socat = Pty(port))
            using (var shell = new Shell(Reader("Rfid", port)))
            {
                try
                {
                    var first = Port(shell);
                    shell.Send("Login");
                    Shell.Until(() => !first.IsOpen && Port(shell)?.IsOpen == true);
                }
                finally
                {
                    socat.Kill();
                }
            }
        }

        [Theory]
        [InlineData("Logout")]
        [InlineData("closeVOmetHardware")]
        public void EndMessage_EndsTheProgram(string message)
        {
            using (var shell = new Shell())
            {
                shell.Send(message);
                Shell.Until(() => shell.Form.IsDisposed);
            }
        }

        [Fact]
        public void OpenPortalCustomer_OpensThePortalInTheBrowser()
        {
            string log = Browser();
            using (var shell = new Shell())
            {
                try
                {
                    shell.Send("OpenPortalCustomerabc-123|2");
                    Shell.Until(() => File.ReadAllText(log).Contains(Shell.Vo + "app/portal-customer/abc-123"));
                }
                finally
                {
                    CloseBrowsers();
                }
            }
        }

        [Fact]
        public void ShowSettings_OpensEachForm()
        {
            using (var shell = new Shell())
            {
                shell.Send("ShowSettingsReaders");
                shell.CloseWhenOpen<SettingsDevicesForm>();
                shell.Send("ShowSettingsReaders1");
                shell.CloseWhenOpen<SettingsDevicesForm>();
                shell.Send("ShowSettingsTourniquets");
                shell.CloseWhenOpen<SettingsTourniquetForm>();
                shell.Send("ShowSettingsPin");
                shell.CloseWhenOpen<SettingsPinForm>();
                shell.Send("ShowSettingsPrinters");
                shell.CloseWhenOpen<SettingsPrintersForm>();
                shell.Send("ShowSettingsCashdrawer");
                shell.CloseWhenOpen<SettingsCashdrawerForm>();
                shell.Send("ShowSettingsMagneetkaartprinter");
                shell.CloseWhenOpen<SettingsPrintMagneetkaartForm>();
                shell.Send("ShowSettingsWebcam");
                Form box = null;
                Shell.Until(() => (box = (Form)shell.Form.Invoke(new Func<Form>(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Webcam instellingen")))) != null);
                shell.Form.Invoke(new Action(box.Close));
            }
        }

        [Fact]
        public void LogIt_AndCaughtErrors_LandInTheLog()
        {
            string text = "LogIt " + Guid.NewGuid();
            using (var shell = new Shell())
            {
                shell.Send("LogIt" + text);
                shell.Send("GuidCustomer" + text);
                // Read sharing the file: a plain read while the program appends makes its LogIt fail under Mono
                Func<string> log = () => { using (var reader = new StreamReader(new FileStream(Log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))) return reader.ReadToEnd(); };
                Shell.Until(() => File.Exists(Log) && log().Contains(text + Environment.NewLine));
                Shell.Until(() => log().Contains("messageReceived(GuidCustomer" + text + "): System.FormatException"));
            }
        }
    }
}
