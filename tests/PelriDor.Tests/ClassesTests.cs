using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using LorsaVex.Shell.Classes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PelriDor.Tests
{
    // The PinClass tests open a pty: run the tests with LD_PRELOAD=<dir>/libptyserial.so (stubs/serial)
    // and socat installed. CashDrawerOpen needs libwinspool.drv.so (stubs/winspool) beside PelriDor.dll.
    public class ClassesTests
    {
        [Fact]
        public void TryGetAddElementValue_AddsMissingElementWithDefault_AndKeepsExistingValue()
        {
            XElement cashDrawer = new XElement("CashDrawer", new XElement("CashDrawerPrinterID", "Bon"));

            Assert.Equal("NO", Functions.TryGetAddElementValue(cashDrawer, "CashDrawerOpenByPayment", "NO"));
            Assert.Equal("NO", cashDrawer.Element("CashDrawerOpenByPayment").Value);
            Assert.Equal("Bon", Functions.TryGetAddElementValue(cashDrawer, "CashDrawerPrinterID", ""));
            Assert.Equal("", Functions.GetElementValue(cashDrawer, "CashDrawerPresent"));
        }

        [Fact]
        public void ReaderAndScannerText_AreCleaned()
        {
            Assert.Equal("0012AB34", Functions.OnlyNumbersAndLetters("\u0002 0012AB-34;\r"));
            Assert.Equal("SN1", Functions.GetBrackets("Stand-in scanner (SN1)"));
            Assert.Equal("Futronic", Functions.GetBrackets("Futronic"));
        }

        [Fact]
        public void GetValue_ReadsTheCashRegisterJson()
        {
            JObject json = JsonConvert.DeserializeObject<JObject>(
                "{\"LicenseName\":\"Sportcentrum\",\"PaymentDate\":\"2024-05-01T14:30:00\",\"MemberName\":null,\"Total\":1234.5," +
                "\"Articles\":[{\"Amount\":\"12.50\",\"ArticleCount\":2,\"Description\":\"Zwemmen\",\"Tax\":null}]}");
            JObject article = (JObject)json.GetValue("Articles").First();

            Assert.Equal("Sportcentrum", Functions.GetValue<string>(json, "LicenseName"));
            Assert.Equal(new DateTime(2024, 5, 1, 14, 30, 0), Functions.GetValue<DateTime>(json, "PaymentDate"));
            Assert.Null(Functions.GetValue<string>(json, "MemberName"));
            Assert.Equal(DateTime.MinValue, Functions.GetValue<DateTime>(json, "DateFrom"));
            Assert.Equal(1234.5m, Functions.GetValue<decimal>(json, "Total"));
            Assert.Equal(12.50m, Functions.GetValue<decimal>(article, "Amount"));
            Assert.Equal(2, Functions.GetValue<int>(article, "ArticleCount"));
            Assert.Equal(0m, Functions.GetValue<decimal>(article, "Tax"));
        }

        [Fact]
        public void PinClass_ReturnsTheTerminalsStatus_OrMinusOneWhenItDoesNotAnswer()
        {
            string dir = Path.Combine(Path.GetTempPath(), "pin-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            int timeOut = PinClass.TimeOut;
            try
            {
                // terminal: answers 0 for the amount 12.50, 99 for anything else
                using (Process terminal = Terminal(dir + "/COM5", "read -r a; if [ \"$a\" = 12.50 ]; then echo 0; else echo 99; fi; sleep 30"))
                {
                    try { Assert.Equal(0, PinClass.SetPin("12.50", dir + "/COM5")); } finally { terminal.Kill(); }
                }
                PinClass.TimeOut = 300;
                using (Process terminal = Terminal(dir + "/COM6", "sleep 30"))
                {
                    try { Assert.Equal(-1, PinClass.SetPin("12.50", dir + "/COM6")); } finally { terminal.Kill(); }
                }
            }
            finally
            {
                PinClass.TimeOut = timeOut;
                Directory.Delete(dir, true);
            }
        }

        private static Process Terminal(string port, string script)
        {
            Process socat = Process.Start(new ProcessStartInfo("socat", "pty,rawer,echo=0,link=" + port + " SYSTEM:'" + script + "'") { UseShellExecute = false });
            for (int i = 0; i < 50 && !File.Exists(port); i++)
            {
                Thread.Sleep(100);
            }
            return socat;
        }
    }
}
