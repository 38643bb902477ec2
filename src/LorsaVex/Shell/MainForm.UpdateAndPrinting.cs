/*
 * Keeps the hardware shell executable up to date and draws the form's printed receipts and
 * tickets. CheckUpdateShell reads a required version from a text file under Functions.updateFolder
 * and compares it with the local executable's product version. It then clears leftovers of earlier
 * runs. When the required version is newer, it downloads a zip, moves clashing files to remove_
 * names, extracts and renames executables, and undoes those moves if a step fails. Each print
 * handler casts its sender to the data class it expects, draws top to bottom on e.Graphics with a
 * running vertical offset, and passes any exception, including one from a sender of another type,
 * to handleException.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Neurotec;
using Neurotec.Biometrics;
using Neurotec.Images;
using Newtonsoft.Json;
using Sentry;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.ComponentModel;
using System.Security.Cryptography;
using Ionic.Zip;
using WebCam_Capture;
using System.Management;
using LorsaVex.Shell.Classes;

namespace LorsaVex.Shell
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Full path of the executable the update treats as current. The cleanup loops skip a file
        /// only when its enumerated path equals this string exactly. An update renames this file to
        /// a versioned PelriDor name and then stores that new path here.
        /// </summary>
        private string currentFileName;

        /// <summary>
        /// Compares the channel's required version with the local one and installs a newer shell
        /// build from the update folder. A null type is resolved from Functions.currentType, with
        /// anything other than Good or Azure treated as Test, and Local returns before any work.
        /// For Good, Azure and Test the neededVersion argument is replaced by the downloaded text.
        /// Any other type, such as Forced, keeps the caller's value and compares it against
        /// Application.ProductVersion. All failures end in handleException, after a failed
        /// extraction has been rolled back.
        /// </summary>
        private void CheckUpdateShell(string neededVersion, VersionType? type = null)
        {
            try
            {
                if (Functions.currentType == VersionType.Local)
                {
                    return;
                }
                // Default for the comparison. It is replaced below by the product version of the
                // channel's _Goed or _Test executable when that file exists, so the check measures
                // that file rather than this assembly.
                string currentVersion = Application.ProductVersion;

                if (!type.HasValue)
                {
                    if (Functions.currentType == VersionType.Good)
                    {
                        type = VersionType.Good;

                    }
                    else if (Functions.currentType == VersionType.Azure)
                    {
                        type = VersionType.Azure;
                    }
                    else
                    {
                        type = VersionType.Test;
                    }
                }
                // Good and Azure read the same version file and the same _Goed executable. The
                // later rename branches for these two types also do the same moves.
                switch (type)
                {
                    case VersionType.Good:
                    case VersionType.Azure:
                        using (WebClient wc = new WebClient())
                        {
                            neededVersion = wc.DownloadString(Functions.updateFolder + "/LorsaVexGoodVersion.txt");
                        }
                        if (File.Exists(Application.StartupPath + "\\LorsaVexMetHardware_Goed.exe"))
                        {
                            currentVersion = FileVersionInfo.GetVersionInfo(Application.StartupPath + "\\LorsaVexMetHardware_Goed.exe").ProductVersion;
                        }
                        break;
                    case VersionType.Test:
                        using (WebClient wc = new WebClient())
                        {
                            neededVersion = wc.DownloadString(Functions.updateFolder + "/LorsaVexTestVersion.txt");
                        }
                        if (File.Exists(Application.StartupPath + "\\LorsaVexMetHardware_Test.exe"))
                        {
                            currentVersion = FileVersionInfo.GetVersionInfo(Application.StartupPath + "\\LorsaVexMetHardware_Test.exe").ProductVersion;
                        }
                        break;
                }

                // Removes versioned copies left by earlier updates. The pattern matches names such
                // as PelriDor.1.2.3.0.exe, which is the form the rename below produces for a
                // product version ending in .0. A file that cannot be deleted here throws out to
                // the outer catch and stops the whole check.
                var fileList = Directory.EnumerateFiles(Application.StartupPath, "PelriDor.*.*.0.exe");
                foreach (string remfilename in fileList)
                {
                    if (remfilename != currentFileName)
                        File.Delete(remfilename);
                }
                fileList = Directory.EnumerateFiles(Application.StartupPath, "LorsaVexMetHardware.*.*.0.exe");
                foreach (string remfilename in fileList)
                {
                    if (remfilename != currentFileName)
                        File.Delete(remfilename);
                }

                // Files renamed with the remove_ prefix by an earlier update or rollback are
                // deleted in every subfolder. Each delete is tried on its own, so a file that
                // cannot be deleted now stays for a later run.
                fileList = Directory.EnumerateFiles(Application.StartupPath, "remove_*.*", SearchOption.AllDirectories);
                foreach (var removeFile in fileList)
                {
                    try
                    {
                        File.Delete(removeFile);
                    }
                    catch (Exception) { }
                }

                // An old zip is removed so the download below starts with no file at that path.
                if (File.Exists(Application.StartupPath + "\\PelriDor.zip"))
                {
                    File.Delete(Application.StartupPath + "\\PelriDor.zip");
                }
                if (File.Exists(Application.StartupPath + "\\LorsaVexMetHardware.zip"))
                {
                    File.Delete(Application.StartupPath + "\\LorsaVexMetHardware.zip");
                }

                if (new Version(neededVersion.Trim()).CompareTo(new Version(currentVersion)) > 0)
                {
                    using (WebClient wc = new WebClient())
                    {
                        wc.DownloadFile(Functions.updateFolder + "/LorsaVexMetHardware.zip", Application.StartupPath + "\\LorsaVexMetHardware.zip");
                    }
                    // currentFileName is about to take the name PelriDor.<ProductVersion>.exe, so
                    // any file already holding that name is deleted or, failing that, renamed to a
                    // remove_ name. When both fail, the user is told to delete it by hand and the
                    // form closes without updating.
                    if (File.Exists(Application.StartupPath + "\\PelriDor." + Application.ProductVersion + ".exe"))
                    {
                        try
                        {
                            File.Delete(Application.StartupPath + "\\PelriDor." + Application.ProductVersion + ".exe");
                        }
                        catch (Exception)
                        {
                            try
                            {
                                File.Move(Application.StartupPath + "\\PelriDor." + Application.ProductVersion + ".exe", Application.StartupPath + "\\remove_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + "PelriDor." + Application.ProductVersion + ".exe");
                            }
                            catch (Exception)
                            {
                                string errorMessage = string.Format("De nieuwe hardware update is mislukt.\r\nVerwijder a.u.b. handmatig '{0}' en start het programma opnieuw op.", Application.StartupPath + "\\PelriDor." + Application.ProductVersion + ".exe");
                                MessageBox.Show(errorMessage);
                                Close();
                                return;
                            }
                        }
                    }
                    // Records each move as original path to new path so the catch can reverse it.
                    // The rename of currentFileName is recorded first, so its rollback restores
                    // the original executable name.
                    Dictionary<string, string> undoMoves = new Dictionary<string, string>();
                    try
                    {
                        // Renaming frees the current executable's path for the extracted files,
                        // and the field then follows the file to its new name.
                        File.Move(currentFileName, Application.StartupPath + "\\PelriDor." + Application.ProductVersion + ".exe");
                        undoMoves.Add(currentFileName, Application.StartupPath + "\\PelriDor." + Application.ProductVersion + ".exe");
                        currentFileName = Application.StartupPath + "\\PelriDor." + Application.ProductVersion + ".exe";
                        using (ZipFile zfile = new ZipFile(Application.StartupPath + "\\LorsaVexMetHardware.zip"))
                        {
                            foreach (var entryName in zfile.EntryFileNames)
                            {
                                // Every entry that would land on an existing file has that file
                                // moved aside first. Directory entries fail File.Exists and are
                                // skipped.
                                string path = Path.Combine(Application.StartupPath, entryName);
                                if (File.Exists(path))
                                {
                                    // Zip entry names use '/' as separator, so the prefix goes on
                                    // the last segment. 'lib/a.dll' becomes 'lib/remove_<17-digit
                                    // timestamp>a.dll', and a top-level 'a.dll' becomes
                                    // 'remove_<timestamp>a.dll'. The file stays in its own folder,
                                    // where the remove_ cleanup above finds it.
                                    int n = entryName.LastIndexOf('/');
                                    string removePath = "";
                                    if (n >= 0)
                                        removePath = entryName.Substring(0, n + 1) + "remove_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + entryName.Substring(n + 1);
                                    else
                                        removePath = "remove_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + entryName;
                                    removePath = Path.Combine(Application.StartupPath, removePath);
                                    File.Move(path, removePath);
                                    undoMoves.Add(path, removePath);
                                }
                            }
                            // Extraction writes into the paths that were freed above.
                            zfile.ExtractAll(Application.StartupPath);
                            // Whatever PelriDor.exe exists after extraction is kept as
                            // LorsaVexMetHardware_Oud.exe. A previous _Oud file is first moved to
                            // a remove_ name, because File.Move throws when the target exists.
                            if (File.Exists(Application.StartupPath + "\\PelriDor.exe"))
                            {
                                if (File.Exists(Application.StartupPath + "\\LorsaVexMetHardware_Oud.exe"))
                                {
                                    File.Move(Application.StartupPath + "\\LorsaVexMetHardware_Oud.exe", Application.StartupPath + "\\remove_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + "LorsaVexMetHardware_Oud.exe");
                                }
                                File.Move(Application.StartupPath + "\\PelriDor.exe", Application.StartupPath + "\\LorsaVexMetHardware_Oud.exe");
                            }
                            // The channel's executable takes the PelriDor.exe name. That is _Goed
                            // for Good, Azure, or a Forced call while the current type is one of
                            // those, and _Test otherwise. If that file is missing, no PelriDor.exe
                            // exists afterwards.
                            if (type == VersionType.Good || (type == VersionType.Forced && Functions.currentType == VersionType.Good))
                            {
                                if (File.Exists(Application.StartupPath + "\\LorsaVexMetHardware_Goed.exe"))
                                {
                                    File.Move(Application.StartupPath + "\\LorsaVexMetHardware_Goed.exe", Application.StartupPath + "\\PelriDor.exe");
                                }
                            }
                            else if (type == VersionType.Azure || (type == VersionType.Forced && Functions.currentType == VersionType.Azure))
                            {
                                if (File.Exists(Application.StartupPath + "\\LorsaVexMetHardware_Goed.exe"))
                                {
                                    File.Move(Application.StartupPath + "\\LorsaVexMetHardware_Goed.exe", Application.StartupPath + "\\PelriDor.exe");
                                }
                            }
                            else
                            {
                                if (File.Exists(Application.StartupPath + "\\LorsaVexMetHardware_Test.exe"))
                                {
                                    File.Move(Application.StartupPath + "\\LorsaVexMetHardware_Test.exe", Application.StartupPath + "\\PelriDor.exe");
                                }
                            }
                        }

                    }
                    catch (Exception ex2)
                    {
                        // Rollback walks every recorded move. Whatever now sits at the original
                        // path, such as an extracted file, is deleted and the moved file returns.
                        // Errors are ignored per entry, so the remaining entries are still
                        // restored.
                        foreach (var undoMove in undoMoves)
                        {
                            try
                            {
                                if (File.Exists(undoMove.Key))
                                {
                                    File.Delete(undoMove.Key);
                                }
                                File.Move(undoMove.Value, undoMove.Key);
                            }
                            catch (Exception) { }
                        }
                        // Tells the user that extracting the update failed and whom to contact. It
                        // then rethrows with the cause attached, and the outer catch passes it to
                        // handleException.
                        string errorMessage = string.Format("De nieuwe hardware update is mislukt.\r\nHet uitpakken van de update gaat niet goed.\r\nNeem contact op met ElvirioSoftare voor meer informatie.");
                        MessageBox.Show(errorMessage);
                        throw new Exception("Fout bij uitpakken", ex2);
                    }
                }
                // Presence flags are taken once, before the swaps below change any files. This
                // runs whether or not an update was installed above.
                bool Goed = File.Exists(Application.StartupPath + "\\LorsaVexMetHardware_Goed.exe");
                bool Test = File.Exists(Application.StartupPath + "\\LorsaVexMetHardware_Test.exe");
                bool Oud = File.Exists(Application.StartupPath + "\\LorsaVexMetHardware_Oud.exe");
                // For Good or Azure, with _Goed present, no _Test and an _Oud present,
                // PelriDor.exe becomes _Test and _Goed becomes PelriDor.exe. Afterwards _Goed is
                // gone, so a second call does not swap again. The Test branch mirrors this with
                // the two names exchanged. A missing PelriDor.exe makes the first move throw into
                // the outer catch.
                if (type == VersionType.Good || (type == VersionType.Forced && Functions.currentType == VersionType.Good))
                {
                    if (Goed && !Test && Oud)
                    {
                        File.Move(Application.StartupPath + "\\PelriDor.exe", Application.StartupPath + "\\LorsaVexMetHardware_Test.exe");
                        File.Move(Application.StartupPath + "\\LorsaVexMetHardware_Goed.exe", Application.StartupPath + "\\PelriDor.exe");
                    }
                }
                else if (type == VersionType.Azure || (type == VersionType.Forced && Functions.currentType == VersionType.Azure))
                {
                    if (Goed && !Test && Oud)
                    {
                        File.Move(Application.StartupPath + "\\PelriDor.exe", Application.StartupPath + "\\LorsaVexMetHardware_Test.exe");
                        File.Move(Application.StartupPath + "\\LorsaVexMetHardware_Goed.exe", Application.StartupPath + "\\PelriDor.exe");
                    }
                }
                else if (type == VersionType.Test || (type == VersionType.Forced && Functions.currentType == VersionType.Test))
                {
                    if (!Goed && Test && Oud)
                    {
                        File.Move(Application.StartupPath + "\\PelriDor.exe", Application.StartupPath + "\\LorsaVexMetHardware_Goed.exe");
                        File.Move(Application.StartupPath + "\\LorsaVexMetHardware_Test.exe", Application.StartupPath + "\\PelriDor.exe");
                    }
                }
            }
            catch (Exception ex3)
            {
                handleException(ex3, "CheckUpateShell");
            }
        }

        /// <summary>
        /// Prints a single-payment receipt from a MyPrintClass sender: license header, optional
        /// member name, date, one description row with its amount, then gross, VAT and net. Amounts
        /// are right-aligned in a 150-wide box starting at x = 120, so they end at x = 270, inside
        /// the 0 to 280 rules.
        /// </summary>
        private void printBon_Print(Object sender, PrintPageEventArgs e)
        {
            try
            {
                var data = sender as MyPrintClass;
                string fontName = "Helvetica";
                int fontSize = 10;
                int verticalStep = 10;
                int verticalMove = 15;
                int left = 10, right = 120;

                Graphics dc = e.Graphics;

                SolidBrush drawBrush = new SolidBrush(Color.Black);
                Font drawFont = new Font(fontName, fontSize);

                Pen blackPen = new Pen(Color.Black, 1);
                StringFormat strFormat = new StringFormat(StringFormatFlags.NoClip);
                strFormat.Alignment = StringAlignment.Far;

                dc.DrawString(data.LicenseName, drawFont, drawBrush, left, verticalStep);
                verticalStep += verticalMove;
                dc.DrawString(data.LicenseAddress, drawFont, drawBrush, left, verticalStep);
                verticalStep += verticalMove;
                dc.DrawString(data.LicenseZip + " " + data.LicensePlace, drawFont, drawBrush, left, verticalStep);
                verticalStep += verticalMove;

                // A second step leaves a blank row between the address block and what follows.
                verticalStep += verticalMove;

                // When the member name is empty, it and its blank row are skipped, which moves
                // everything below up two steps.
                if (!String.IsNullOrEmpty(data.MemberName))
                {
                    dc.DrawString(data.MemberName, drawFont, drawBrush, left, verticalStep);
                    verticalStep += verticalMove;

                    verticalStep += verticalMove;
                }

                dc.DrawString(data.PaymentDate.ToString("dd-MM-yyyy HH:mm"), drawFont, drawBrush, left, verticalStep);
                verticalStep += verticalMove;

                dc.DrawLine(blackPen, 0, verticalStep, 280, verticalStep);
                verticalStep += verticalMove;

                dc.DrawString("Omschrijving", drawFont, drawBrush, left, verticalStep);
                dc.DrawString("Totaal", drawFont, drawBrush, new RectangleF(new PointF(right, verticalStep), new SizeF(150, 20)), strFormat);
                verticalStep += verticalMove;

                dc.DrawLine(blackPen, 0, verticalStep, 280, verticalStep);
                verticalStep += verticalMove;

                // Measured at the same 150 width the description is drawn in, so the wrapped
                // height decides how far the next row moves down. The draw box itself cuts text
                // off at 100 high.
                SizeF measure = dc.MeasureString(data.PaymentDescription, drawFont, 150);
                dc.DrawString(data.PaymentDescription, drawFont, drawBrush, new RectangleF(new PointF(left, verticalStep), new SizeF(150, 100)));
                dc.DrawString(data.PaymentAmount.ToString("F2"), drawFont, drawBrush, new RectangleF(new PointF(right, verticalStep), new SizeF(150, 20)), strFormat);

                // PaymentAmount includes VAT at data.Tax percent. For example, 121.00 at 21 gives
                // net 121 × 100 / 121 = 100.00 and VAT 121 × 21 / 121 = 21.00.
                decimal amount = data.PaymentAmount * (new decimal(100)) / ((new decimal(100)) + data.Tax);
                decimal tax = data.PaymentAmount * (data.Tax) / ((new decimal(100)) + data.Tax);

                // A description taller than one step, such as 31.7 high after wrapping to two
                // lines, advances by its rounded height of 32 instead of 15.
                if (measure.Height > verticalMove)
                    verticalStep += System.Convert.ToInt32(measure.Height);
                else
                    verticalStep += verticalMove;

                dc.DrawLine(blackPen, 0, verticalStep, 280, verticalStep);
                verticalStep += verticalMove;

                dc.DrawString("Totaal", drawFont, drawBrush, left, verticalStep);
                dc.DrawString(data.PaymentAmount.ToString("F2"), drawFont, drawBrush, new RectangleF(new PointF(right, verticalStep), new SizeF(150, 20)), strFormat);
                verticalStep += verticalMove;

                dc.DrawLine(blackPen, 0, verticalStep, 280, verticalStep);
                verticalStep += verticalMove;

                dc.DrawString("Bruto", drawFont, drawBrush, left, verticalStep);
                dc.DrawString(data.PaymentAmount.ToString("F2"), drawFont, drawBrush, new RectangleF(new PointF(right, verticalStep), new SizeF(150, 20)), strFormat);
                verticalStep += verticalMove;

                dc.DrawString(String.Format("BTW {0} %", data.Tax), drawFont, drawBrush, left, verticalStep);
                dc.DrawString(tax.ToString("F2"), drawFont, drawBrush, new RectangleF(new PointF(right, verticalStep), new SizeF(150, 20)), strFormat);
                verticalStep += verticalMove;

                dc.DrawString("Netto", drawFont, drawBrush, left, verticalStep);
                dc.DrawString(amount.ToString("F2"), drawFont, drawBrush, new RectangleF(new PointF(right, verticalStep), new SizeF(150, 20)), strFormat);
                verticalStep += verticalMove;

                dc.DrawLine(blackPen, 0, verticalStep, 280, verticalStep);
                drawBrush.Dispose(); drawFont.Dispose(); blackPen.Dispose(); strFormat.Dispose();
            }
            catch (Exception ex)
            {
                handleException(ex, "printBon_Print");
            }
        }
        /// <summary>
        /// Prints a LessonTicketClass sender as four text rows 20 apart: the facility name in bold,
        /// then entry date, full name and extra text in regular weight.
        /// </summary>
        private void printLessonTicket_Print(Object sender, PrintPageEventArgs e)
        {
            try
            {
                var data = sender as LessonTicketClass;
                string fontName = "Helvetica";
                int fontSize = 10;
                int verticalStep = 10;
                int verticalMove = 20;
                int left = 10;

                Graphics dc = e.Graphics;

                SolidBrush drawBrush = new SolidBrush(Color.Black);
                Font drawFont = new Font(fontName, fontSize, FontStyle.Bold);



                dc.DrawString(data.Facilityname, drawFont, drawBrush, left, verticalStep);
                verticalStep += verticalMove;

                drawFont = new Font(fontName, fontSize, FontStyle.Regular);
                dc.DrawString(data.EnterDate, drawFont, drawBrush, left, verticalStep);
                verticalStep += verticalMove;

                drawFont = new Font(fontName, fontSize, FontStyle.Regular);
                dc.DrawString(data.FullName, drawFont, drawBrush, left, verticalStep);
                verticalStep += verticalMove;
                drawFont = new Font(fontName, fontSize, FontStyle.Regular);
                dc.DrawString(data.ExtraText, drawFont, drawBrush, left, verticalStep);
            }
            catch (Exception ex)
            {
                handleException(ex, "printLessonTicket_Print");
            }
        }

        /// <summary>
        /// Prints a cash register receipt for a CashRegisterTicketClassDocument: header, optional
        /// member name, date, one row per article, the grand total in double size, then gross, VAT
        /// per rate and net. Count sits at x = 10 and the description at x = 60, wrapped to 100
        /// wide. Unit price is right-aligned to end at x = 200 and the line total to end at x =
        /// 250.
        /// </summary>
        private void printKassaBon_Print(Object sender, PrintPageEventArgs e)
        {
            try
            {
                var data = sender as CashRegisterTicketClassDocument;
                string fontName = "Helvetica";
                int fontSize = 10;
                int verticalStep = 10;
                int verticalMove = 20;
                int left = 10, middle = 60, right = 200, pos = 250;

                Graphics dc = e.Graphics;

                SolidBrush drawBrush = new SolidBrush(Color.Black);
                Font drawFont = new Font(fontName, fontSize, FontStyle.Bold);

                Pen blackPen = new Pen(Color.Black, 1);
                StringFormat strFormat = new StringFormat(StringFormatFlags.NoClip);
                strFormat.Alignment = StringAlignment.Far;

                dc.DrawString(data.CashRegisterTicketClass.LicenseName, drawFont, drawBrush, left, verticalStep);
                verticalStep += verticalMove;
                drawFont = new Font(fontName, fontSize, FontStyle.Bold);
                dc.DrawString(data.CashRegisterTicketClass.LicenseAddress, drawFont, drawBrush, left, verticalStep);
                verticalStep += verticalMove;
                drawFont = new Font(fontName, fontSize, FontStyle.Bold);
                dc.DrawString(data.CashRegisterTicketClass.LicenseZip + " " + data.CashRegisterTicketClass.LicensePlace, drawFont, drawBrush, left, verticalStep);
                verticalStep += verticalMove;

                verticalStep += verticalMove;
                if (!String.IsNullOrEmpty(data.CashRegisterTicketClass.MemberName))
                {
                    dc.DrawString(data.CashRegisterTicketClass.MemberName, drawFont, drawBrush, left, verticalStep);
                    verticalStep += verticalMove;

                    verticalStep += verticalMove;
                }
                drawFont = new Font(fontName, fontSize, FontStyle.Regular);

                dc.DrawString(data.CashRegisterTicketClass.PaymentDate.ToString("dd-MM-yyyy HH:mm"), drawFont, drawBrush, left, verticalStep);
                verticalStep += verticalMove;

                // Drawn at the same y as the column titles that follow, so the rule runs along the
                // top of that header row.
                dc.DrawLine(blackPen, 0, verticalStep, 280, verticalStep);

                drawFont = new Font(fontName, fontSize, FontStyle.Regular);

                dc.DrawString("Aantal", drawFont, drawBrush, left, verticalStep);
                dc.DrawString("Omschrijving", drawFont, drawBrush, middle, verticalStep);
                dc.DrawString("Totaal", drawFont, drawBrush, new RectangleF(pos - 100, verticalStep, 100, 20), strFormat);
                verticalStep += verticalMove;

                dc.DrawLine(blackPen, 0, verticalStep, 280, verticalStep);

                decimal totalAmount = 0;
                decimal amount = 0;

                List<TaxAmounts> totals = new List<TaxAmounts>();

                // Each article gets a fresh font after the previous one is disposed; on the first
                // pass this releases the header font.
                foreach (CashRegisterTicketArticleClass article in data.CashRegisterTicketClass.Articles)
                {
                    drawFont.Dispose();
                    drawFont = new Font(fontName, fontSize, FontStyle.Regular);
                    SizeF measure = dc.MeasureString(article.Description, drawFont, 100);
                    dc.DrawString(article.ArticleCount.ToString(), drawFont, drawBrush, left, verticalStep);
                    dc.DrawString(article.Description, drawFont, drawBrush, new RectangleF(new PointF(middle, verticalStep), new SizeF(100, 100)));
                    // Unit price is the line amount divided by the count, so 7.50 over 3 gives
                    // 2.50. A count of zero throws DivideByZeroException, which ends the page in
                    // handleException.
                    dc.DrawString(RoundRight(article.Amount / article.ArticleCount, 2), drawFont, drawBrush, new RectangleF(right - 100, verticalStep, 100, 20), strFormat);
                    dc.DrawString(RoundRight(article.Amount, 2), drawFont, drawBrush, new RectangleF(pos - 100, verticalStep, 100, 20), strFormat);
                    totalAmount += article.Amount;

                    if (measure.Height > verticalMove)
                        verticalStep += System.Convert.ToInt32(measure.Height);
                    else
                        verticalStep += verticalMove;
                    // An article without a tax rate is grouped and netted as 0 percent.
                    decimal tax;
                    if (article.Tax == null)
                        tax = 0;
                    else
                        tax = (decimal)article.Tax;

                    // Keeps one TaxAmounts entry per distinct rate. An entry is added the first
                    // time a rate appears, and the article's gross amount is then added to it.
                    int count = totals.Count(x => x.Tax == tax);
                    if (count == 0)
                    {
                        totals.Add(new TaxAmounts(tax));
                    }
                    TaxAmounts totalArticle = totals.FirstOrDefault(x => x.Tax == tax);
                    totalArticle.Amount += article.Amount;

                    // Net is summed per article at its own rate. For example, 12.10 at 21 plus
                    // 10.90 at 9 gives 10.00 + 10.00 = 20.00, against a gross total of 23.00.
                    amount += article.Amount * (new decimal(100)) / ((new decimal(100)) + tax);
                }

                dc.DrawLine(blackPen, 0, verticalStep, 280, verticalStep);
                verticalStep += verticalMove;

                verticalStep += verticalMove;

                // Twice the base size in a 40-high box. Two steps follow it so the large text does
                // not run into the rule.
                drawFont = new Font(fontName, fontSize * 2, FontStyle.Bold);
                dc.DrawString("Totaal:", drawFont, drawBrush, left, verticalStep);
                dc.DrawString(RoundRight(totalAmount, 2), drawFont, drawBrush, new RectangleF(pos - 100, verticalStep, 100, 40), strFormat);
                verticalStep += verticalMove;
                verticalStep += verticalMove;

                dc.DrawLine(blackPen, 0, verticalStep, 280, verticalStep);
                verticalStep += verticalMove;


                drawFont = new Font(fontName, fontSize, FontStyle.Regular);
                dc.DrawString("Bruto", drawFont, drawBrush, left, verticalStep);
                dc.DrawString(RoundRight(totalAmount, 2), drawFont, drawBrush, new RectangleF(pos - 100, verticalStep, 100, 20), strFormat);
                verticalStep += verticalMove;

                // One VAT row per rate in ascending order, each computed as gross × rate / (100 +
                // rate). With the figures above, 9% shows 0.90 and then 21% shows 2.10, and gross
                // 23.00 minus both gives net 20.00.
                var order = totals.OrderBy(x => x.Tax);
                foreach (TaxAmounts total in order)
                {
                    drawFont = new Font(fontName, fontSize, FontStyle.Regular);
                    dc.DrawString("BTW " + RoundRight(total.Tax, 1) + "%:", drawFont, drawBrush, left, verticalStep);
                    dc.DrawString(RoundRight(total.Amount * total.Tax / (new decimal(100) + total.Tax), 2), drawFont, drawBrush, new RectangleF(pos - 100, verticalStep, 100, 20), strFormat);
                    verticalStep += verticalMove;

                }

                drawFont = new Font(fontName, fontSize, FontStyle.Regular);
                dc.DrawString("Netto", drawFont, drawBrush, left, verticalStep);
                dc.DrawString(RoundRight(amount, 2), drawFont, drawBrush, new RectangleF(pos - 100, verticalStep, 100, 20), strFormat);
                verticalStep += verticalMove;

                dc.DrawLine(blackPen, 0, verticalStep, 280, verticalStep);
                drawBrush.Dispose(); drawFont.Dispose(); blackPen.Dispose(); strFormat.Dispose();
            }
            catch (Exception ex)
            {
                handleException(ex, "printKasaBon_Print");
            }
        }
        /// <summary>
        /// Prints a turnover summary from a CashRegisterTicketClassDocument: the license header, a
        /// caption, the datumVan to datumTot range as dd-MM-yyyy, and totaal with a euro sign.
        /// </summary>
        private void printKassaUitslagBon(Object sender, PrintPageEventArgs e)
        {
            try
            {
                var data = sender as CashRegisterTicketClassDocument;
                string fontName = "Helvetica";
                int fontSize = 10;
                int verticalStep = 10;
                int verticalMove = 20;
                int left = 10;

                Graphics dc = e.Graphics;

                SolidBrush drawBrush = new SolidBrush(Color.Black);
                Font drawFont = new Font(fontName, fontSize, FontStyle.Bold);

                Pen blackPen = new Pen(Color.Black, 1);
                StringFormat strFormat = new StringFormat();
                strFormat.Alignment = StringAlignment.Far;

                dc.DrawString(data.CashRegisterTicketClass.LicenseName, drawFont, drawBrush, left, verticalStep);
                verticalStep += verticalMove;
                drawFont = new Font(fontName, fontSize, FontStyle.Bold);
                dc.DrawString(data.CashRegisterTicketClass.LicenseAddress, drawFont, drawBrush, left, verticalStep);
                verticalStep += verticalMove;
                drawFont = new Font(fontName, fontSize, FontStyle.Bold);
                dc.DrawString(data.CashRegisterTicketClass.LicenseZip + " " + data.CashRegisterTicketClass.LicensePlace, drawFont, drawBrush, left, verticalStep);
                verticalStep += verticalMove;

                verticalStep += verticalMove;
                drawFont = new Font(fontName, fontSize, FontStyle.Regular);
                dc.DrawString("Totale kassa omzet inclusief BTW", drawFont, drawBrush, left, verticalStep);
                verticalStep += verticalMove;

                verticalStep += verticalMove;
                drawFont = new Font(fontName, fontSize, FontStyle.Regular);
                dc.DrawString("van " + data.CashRegisterTicketClass.datumVan.ToString("dd-MM-yyyy") + " tot " + data.CashRegisterTicketClass.datumTot.ToString("dd-MM-yyyy"), drawFont, drawBrush, left, verticalStep);
                verticalStep += verticalMove;
                drawFont = new Font(fontName, fontSize, FontStyle.Regular);
                // N2 groups thousands and keeps two decimals in the current culture. For example,
                // 1234.5 prints as 1.234,50 under Dutch settings or 1,234.50 under US English.
                dc.DrawString("Omzet: € " + data.CashRegisterTicketClass.totaal.ToString("N2"), drawFont, drawBrush, left, verticalStep);
                verticalStep += verticalMove;
                dc.DrawLine(blackPen, 0, verticalStep, 280, verticalStep);
            }
            catch (Exception ex)
            {
                handleException(ex, "printKassaUitslagBon");
            }
        }

        /// <summary>
        /// Prints the lines of a PrintClass sender, one per 20-unit row. Bold comes from a
        /// &lt;b&gt; prefix or the matching printBold flag, and a separator line is drawn as a
        /// rule. Nothing sets HasMorePages, so the document ends after this page and rows past its
        /// edge are not printed.
        /// </summary>
        private void printGeneriek(Object sender, PrintPageEventArgs e)
        {
            try
            {
                var data = sender as PrintClass;
                string fontName = "Helvetica";
                int fontSize = 10;
                int verticalStep = 10;
                int verticalMove = 20;
                int left = 10;

                Graphics dc = e.Graphics;

                SolidBrush drawBrush = new SolidBrush(Color.Black);
                Font drawFont = new Font(fontName, fontSize, FontStyle.Bold);

                Pen blackPen = new Pen(Color.Black, 1);
                StringFormat strFormat = new StringFormat();
                strFormat.Alignment = StringAlignment.Far;

                for (int i = 0; i < data.printLines.Count; i++)
                {
                    var line = data.printLines[i];
                    // Disposes the previous line's font before choosing the next one; on the first
                    // pass this releases the bold font created above.
                    drawFont.Dispose();
                    // A line starting with <b> is bold whatever printBold says. The prefix is cut,
                    // and a closing </b> is cut only when present, so '<b>Total</b>' and
                    // '<b>Total' both print 'Total'.
                    if (line.StartsWith("<b>"))
                    {
                        line = line.Substring(3);
                        if (line.EndsWith("</b>"))
                            line = line.Substring(0, line.Length - 4);
                        drawFont = new Font(fontName, fontSize, FontStyle.Bold);
                    }
                    else
                    {
                        // Without the prefix, the flag at the same index decides. A printBold list
                        // shorter than printLines leaves the extra lines regular.
                        if (data.printBold.Count > i && data.printBold[i])
                            drawFont = new Font(fontName, fontSize, FontStyle.Bold);
                        else
                            drawFont = new Font(fontName, fontSize, FontStyle.Regular);
                    }
                    // Exactly ten dashes, checked after the tag is removed, print as a full-width
                    // rule instead of text. The row still advances like any other line.
                    if (line == "----------")
                    {
                        dc.DrawLine(blackPen, 0, verticalStep, 280, verticalStep);
                    }
                    else
                    {
                        dc.DrawString(line, drawFont, drawBrush, left, verticalStep);
                    }
                    verticalStep += verticalMove;
                }
                drawBrush.Dispose(); drawFont.Dispose(); blackPen.Dispose(); strFormat.Dispose();
            }
            catch (Exception ex)
            {
                handleException(ex, "printGeneriek");
            }
        }
    }
}
