/*
 * Prints member cards. For a given member and layout it reads that layout's settings element, asks
 * the web API for the member's card data, fills a print object with it and sends it to the
 * configured printer. After each print job the same request is sent again, and printing repeats
 * for as long as the answer carries result "ok". The card itself is drawn by
 * printMagneetkaart_Print through the PrintPage event. Any exception ends the run and is passed to
 * handleException.
 */
using System;
using System.Management;
using System.Windows.Forms;
using WebCam_Capture;
using System.Drawing.Printing;
using LorsaVex.Shell.Classes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Xml.Linq;
using ZXing;

using System.Net.Http;
using Microsoft.AspNetCore.SignalR.Client;
using System.Runtime.CompilerServices;
using System.Numerics;
using System.Linq;
using System.Media;
using Neurotec.Images;
using Sentry;
using Neurotec.Biometrics;
using Ionic.Zip;
using System.Drawing.Imaging;

namespace LorsaVex.Shell {
    public partial class MainForm : Form {
        void printMagneetkaart(String memberGuid, String layout) {
            try {
                // The layout is appended to the element name, so layout "A" reads the element
                // MagneetkaartA. If that element is absent, no API call is made and nothing
                // prints.
                XElement configMagneetkaartLayout = settings.Root.Elements("Magneetkaart" + layout).FirstOrDefault();
                if(configMagneetkaartLayout != null) {
                    dynamic parameters = new System.Dynamic.ExpandoObject();
                    parameters.memberGuid = memberGuid;
                    myWebClient client = new myWebClient("");

                    // The body is the JSON object {"memberGuid": ...}. The response string is
                    // parsed into a dynamic JSON object on the next line.
                    dynamic result = client.UploadJson(Functions.apiUrl + "vo/Member/GetTempGuid", JsonConvert.SerializeObject(parameters));
                    result = JsonConvert.DeserializeObject(result);

                    // Appending "" turns a missing key into an empty string, so an answer without
                    // result "ok" ends the loop instead of throwing.
                    while(Convert.ToString(result["result"] + "") == "ok") {
                        String printer = Functions.TryGetAddElementValue(configMagneetkaartLayout, "PrinterName", "");

                        MyPrintClass printObj = new MyPrintClass();
                        // This runs before the name choice below because it sets MKshowName for
                        // this layout.
                        GetDefaults(layout);

                        // Only IL, ILF and FL pick a name field. Any other MKshowName value leaves
                        // MemberName unset.
                        if(MKshowName == "IL") {
                            printObj.MemberName = Convert.ToString(result["nameIL"] + "");
                        }

                        if(MKshowName == "ILF") {
                            printObj.MemberName = Convert.ToString(result["nameILF"] + "");
                        }

                        if(MKshowName == "FL") {
                            printObj.MemberName = Convert.ToString(result["nameFL"] + "");
                        }

                        printObj.MemberAddress = Convert.ToString(result["address"] + "");
                        printObj.MemberPCCity = Convert.ToString(result["pccity"] + "");
                        printObj.MemberBarcode = Convert.ToString(result["barcode"] + "");
                        printObj.MemberQRcode = Convert.ToString(result["qrcode"] + "");
                        printObj.MemberPicture = Convert.ToString(result["picture"] + "");
                        printObj.MemberLastname = Convert.ToString(result["lastname"] + "");
                        printObj.MemberBirthday = Convert.ToString(result["birthday"] + "");
                        printObj.MemberCode = Convert.ToString(result["code"] + "");
                        printObj.MemberPrefix = Convert.ToString(result["prefix"] + "");
                        printObj.MemberFirstname = Convert.ToString(result["firstname"] + "");

                        printObj.PrintPage += new PrintPageEventHandler(printMagneetkaart_Print);
                        printObj.PrinterSettings.PrinterName = printer;
                        printObj.Print();

                        // This repeats the first request. The loop stops only when this answer is
                        // no longer "ok".
                        result = client.UploadJson(Functions.apiUrl + "vo/Member/GetTempGuid", JsonConvert.SerializeObject(parameters));
                        result = JsonConvert.DeserializeObject(result);
                    }
                }
            } catch(Exception ex) {
                handleException(ex, "GetDefaults(2)");
            }
        }
    }
}
