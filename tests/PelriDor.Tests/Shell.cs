using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using LorsaVex.Shell;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PelriDor.Tests
{
    // The program as it runs: MainForm on its own UI thread, started with -noBrowser from a settings.xml
    // beside it, connected to the VO stand-in (tests/run.sh starts it on 127.0.0.1:5080). A test drives it
    // the way VO does, through the stand-in's /send, and reads what it said through /said.
    public sealed class Shell : IDisposable
    {
        public const string Vo = "http://127.0.0.1:5080/";
        public static readonly string SettingFile = Application.StartupPath + "\\settings.xml";
        public string HardwareId { get; private set; } = Guid.NewGuid().ToString();
        public MainForm Form { get; private set; }
        private readonly Thread ui;

        // settingsInner null: no settings.xml, the program makes one with a new HardwareId.
        public Shell(string settingsInner = "")
        {
            File.Delete(SettingFile);
            if (settingsInner != null)
            {
                File.WriteAllText(SettingFile, $"<PartnerSettings><General><HardwareId>{HardwareId}</HardwareId></General>{settingsInner}</PartnerSettings>");
            }
            var created = new ManualResetEvent(false);
            ui = new Thread(() =>
            {
                Form = new MainForm(true);
                Form.HandleCreated += (s, e) => created.Set();
                Application.Run(Form);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            created.WaitOne(30000);
            if (settingsInner == null)
            {
                Until(() => File.Exists(SettingFile) && File.ReadAllText(SettingFile).Contains("</PartnerSettings>"));
                HardwareId = System.Xml.Linq.XDocument.Parse(File.ReadAllText(SettingFile)).Root.Element("General").Element("HardwareId").Value;
            }
            Until(() => { Send("IsShellConnected?"); Thread.Sleep(300); return Said().Contains("ShellIsConnected!"); });
        }

        public void Send(string message)
        {
            using (var client = new WebClient()) client.UploadString(Vo + "send/" + HardwareId, message);
        }

        public List<string> Said()
        {
            return Said(HardwareId);
        }

        public static List<string> Said(string hardwareId)
        {
            using (var client = new WebClient()) return JsonConvert.DeserializeObject<List<string>>(client.DownloadString(Vo + "said/" + hardwareId));
        }

        public static JArray Calls()
        {
            using (var client = new WebClient()) return JArray.Parse(client.DownloadString(Vo + "calls"));
        }

        // Sends a message and waits for the first thing the shell says after it that starts with the answer.
        public string Ask(string message, string answer)
        {
            int before = Said().Count;
            Send(message);
            string found = null;
            Until(() => (found = Said().Skip(before).FirstOrDefault(x => x.StartsWith(answer))) != null);
            return found;
        }

        public object Call(string method, params object[] args)
        {
            MethodInfo info = typeof(MainForm).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, args.Select(a => a.GetType()).ToArray(), null);
            return Form.Invoke(new Func<object>(() => info.Invoke(Form, args)));
        }

        public T Field<T>(string name)
        {
            return (T)typeof(MainForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Form);
        }

        // The first open form of type T, once it is shown.
        public T WhenOpen<T>() where T : Form
        {
            T form = null;
            Until(() => (form = (T)Form.Invoke(new Func<T>(() => Application.OpenForms.OfType<T>().FirstOrDefault()))) != null);
            return form;
        }

        // Closes the first open form of type T once it is shown, on the UI thread.
        public T CloseWhenOpen<T>(DialogResult result = DialogResult.Cancel) where T : Form
        {
            T form = WhenOpen<T>();
            Form.Invoke(new Action(() => { form.DialogResult = result; form.Close(); }));
            return form;
        }

        public static void Until(Func<bool> condition, int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end) throw new TimeoutException();
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            if (!Form.IsDisposed) Form.Invoke(new Action(Form.Close));
            ui.Join(10000);
            File.Delete(SettingFile);
        }
    }
}
