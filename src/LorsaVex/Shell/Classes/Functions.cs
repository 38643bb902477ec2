using System;
using System.Configuration;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;

namespace LorsaVex.Shell.Classes
{
    public static class Functions
    {
        // Adressen en versiesoort uit App.config (appSettings)
        public static string apiUrl { get { return ConfigurationManager.AppSettings["apiUrl"]; } }
        public static string url_VO { get { return ConfigurationManager.AppSettings["url_VO"]; } }
        public static string updateFolder { get { return ConfigurationManager.AppSettings["updateFolder"]; } }
        public static VersionType currentType { get { return (VersionType)Enum.Parse(typeof(VersionType), ConfigurationManager.AppSettings["currentType"]); } }

        public static string GetElementValue(XElement element, string name)
        {
            return element.Element(name)?.Value ?? "";
        }

        public static string TryGetAddElementValue(XElement element, string name, string defaultValue)
        {
            XElement child = element.Element(name);
            if (child == null)
            {
                child = new XElement(name, defaultValue);
                element.Add(child);
            }
            return child.Value;
        }

        public static T GetValue<T>(JObject json, string name)
        {
            JToken token = json[name];
            if (token == null || token.Type == JTokenType.Null)
            {
                return default(T);
            }
            return token.ToObject<T>();
        }

        public static string OnlyNumbersAndLetters(string text)
        {
            return Regex.Replace(text, "[^a-zA-Z0-9]", "");
        }

        // "Scanner (SN1)" -> "SN1"; zonder haakjes de tekst zelf
        public static string GetBrackets(string text)
        {
            int start = text.LastIndexOf('(');
            int end = text.LastIndexOf(')');
            if (start < 0 || end < start)
            {
                return text;
            }
            return text.Substring(start + 1, end - start - 1);
        }

        // Waar Chrome staat volgens App Paths in het register; "" als het er niet staat
        public static string getProcessFilename()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\chrome.exe"))
            {
                return key?.GetValue("") as string ?? "";
            }
        }

        public static string getNewestVersionNr()
        {
            try
            {
                string versionFile = "/LorsaVexTestVersion.txt";
                if (currentType == VersionType.Good || currentType == VersionType.Azure)
                {
                    versionFile = "/LorsaVexGoodVersion.txt";
                }
                using (WebClient wc = new WebClient())
                {
                    return wc.DownloadString(updateFolder + versionFile);
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        // Kassalade openen: ESC p 0 t1 t2 (ESC/POS lade-puls) RAW naar de bonprinter
        public static void CashDrawerOpen(XDocument settings)
        {
            XElement cashDrawer = settings.Root?.Element("CashDrawer");
            if (cashDrawer == null || GetElementValue(cashDrawer, "CashDrawerPresent") != "YES")
            {
                throw new Exception("U heeft geen kassalade ingesteld. Doe dit bij instellingen -> Kassalade");
            }
            string printerName = GetElementValue(cashDrawer, "CashDrawerPrinterID");
            byte[] pulse = { 27, 112, 0, 25, 250 };
            DOCINFOA docInfo = new DOCINFOA();
            docInfo.pDocName = "Kassalade";
            docInfo.pDataType = "RAW";
            bool gelukt = false;
            IntPtr hPrinter;
            if (OpenPrinter(printerName, out hPrinter, IntPtr.Zero))
            {
                if (StartDocPrinter(hPrinter, 1, docInfo))
                {
                    if (StartPagePrinter(hPrinter))
                    {
                        int written;
                        gelukt = WritePrinter(hPrinter, pulse, pulse.Length, out written) && written == pulse.Length;
                        EndPagePrinter(hPrinter);
                    }
                    EndDocPrinter(hPrinter);
                }
                ClosePrinter(hPrinter);
            }
            if (!gelukt)
            {
                throw new Exception("De kassalade kan niet worden geopend via bonprinter '" + printerName + "'");
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class DOCINFOA
        {
            public string pDocName;
            public string pOutputFile;
            public string pDataType;
        }

        [DllImport("winspool.drv", EntryPoint = "OpenPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true)]
        private static extern bool OpenPrinter(string szPrinter, out IntPtr hPrinter, IntPtr pd);

        [DllImport("winspool.drv", EntryPoint = "StartDocPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true)]
        private static extern bool StartDocPrinter(IntPtr hPrinter, int level, [In] DOCINFOA di);

        [DllImport("winspool.drv", SetLastError = true, ExactSpelling = true)]
        private static extern bool StartPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true, ExactSpelling = true)]
        private static extern bool WritePrinter(IntPtr hPrinter, byte[] pBytes, int dwCount, out int dwWritten);

        [DllImport("winspool.drv", SetLastError = true, ExactSpelling = true)]
        private static extern bool EndPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true, ExactSpelling = true)]
        private static extern bool EndDocPrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true, ExactSpelling = true)]
        private static extern bool ClosePrinter(IntPtr hPrinter);
    }
}
