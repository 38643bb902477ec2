/*
 * Draws one magnet card onto a print page when the print document raises its page event. Member
 * data comes from the sender, cast to MyPrintClass, and the layout and style come from the form's
 * shared MK fields. It scales the graphics so the configured card size maps onto a 342 by 216
 * drawing frame, then fits an optional background image. It then draws each enabled text field,
 * the photo, a Code 39 barcode and a QR code at offsets from MKleft/MKtop. It overwrites MKwidth
 * and MKheight with the frame values, so later calls start from those.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using ZXing;
using LorsaVex.Shell.Classes;

namespace LorsaVex.Shell
{
    public partial class MainForm : Form
    {
        private void printMagneetkaart_Print(object sender, PrintPageEventArgs e)
        {
            try
            {
                // With "as", any other sender gives null, and the first member access then throws
                // into the outer catch.
                MyPrintClass pc = sender as MyPrintClass;
                Graphics graphics = e.Graphics;
                SolidBrush kleur = new SolidBrush(
                    Color.FromArgb(MKfontColorA, MKfontColorR, MKfontColorG, MKfontColorB));
                // FontStyle.Regular is zero, so each unset flag adds nothing to the combined
                // style.
                Font mijnFont = new Font(MKfontName, MKfontSize, FontStyle.Regular |
                                                                 (MKfontB ? FontStyle.Bold : FontStyle.Regular) |
                                                                 (MKfontU ? FontStyle.Underline : FontStyle.Regular) |
                                                                 (MKfontI ? FontStyle.Italic : FontStyle.Regular) |
                                                                 (MKfontS ? FontStyle.Strikeout : FontStyle.Regular));

                // ratio1 fits the width to 342 and ratio2 fits the height to 216. For example,
                // 684x400 gives ratio1 2 and newheight 200.
                float ratio1 = MKwidth/342f;
                float newheight = MKheight/ratio1;
                float ratio2 = MKheight/216f;
                float newwidth = MKwidth/ratio2;

                float ratio;
                // This picks the fit that keeps both sides inside 342x216. 684x400 takes the width
                // fit and becomes 342x200. 684x500 gives newheight 250, so it takes ratio2 of
                // about 2.315 and becomes 295x216.
                if (newheight < 216)
                {
                    ratio = ratio1;
                    MKwidth = 342;
                    MKheight = (int) (MKheight/ratio1);
                }
                else
                {
                    ratio = ratio2;
                    MKheight = 216;
                    MKwidth = (int) (MKwidth/ratio2);
                }


                // Every later coordinate, size and MK offset is multiplied by ratio, so frame
                // units print at the configured card size.
                graphics.ScaleTransform(ratio, ratio);

                // The if governs both usings, so nothing is loaded for an empty path. The 16bpp
                // copy is what gets drawn, but layout uses the original image's dimensions.
                if (!string.IsNullOrEmpty(MKbackground))
                using (Image background = Image.FromFile(MKbackground))
                using (Bitmap convertedbackground = ConvertTo16bpp(background))
                {
                    // An image that already fits is drawn unscaled and centred. For example,
                    // 200x100 in 342x216 sits at margins 71 and 58.
                    if (background.Width <= MKwidth && background.Height <= MKheight)
                    {
                        //Center total picture
                        int leftmargin = (MKwidth - background.Width)/2;
                        int topmargin = (MKheight - background.Height)/2;

                        Rectangle destRectbackit = new Rectangle(MKleft + leftmargin, MKtop + topmargin,
                            background.Width,
                            background.Height);
                        graphics.DrawImage(convertedbackground, destRectbackit);
                    }
                    else
                    {
                        // A larger image is first scaled to the card height. If that makes it too
                        // wide, it is scaled to the card width and centred vertically instead.
                        float ratiobackground = (float) MKheight/background.Height;
                        float newwidthnback = background.Width*ratiobackground;

                        if (newwidthnback > MKwidth)
                        {
                            float widthratio = (float) MKwidth/background.Width;
                            float newheightnback = background.Height*widthratio;
                            int marginleftback = 0;
                            // Example: a 1000x400 image in 342x216 gives 540 wide at the height
                            // fit, so the width fit applies. Its height becomes 136.8, which
                            // rounds to 137, and the top margin 39.6 rounds to 40.
                            int margintopback = Convert.ToInt32((MKheight - newheightnback)/2);
                            int newheightback = Convert.ToInt32(newheightnback);

                            Rectangle destRectbackit = new Rectangle(MKleft + marginleftback, MKtop + margintopback,
                                MKwidth,
                                newheightback);
                            graphics.DrawImage(convertedbackground, destRectbackit);
                        }
                        else
                        {
                            // The height fit leaves spare width, so the image is centred
                            // horizontally with its full card height.
                            int marginleftback = Convert.ToInt32((MKwidth - newwidthnback)/2);
                            int backwidth = Convert.ToInt32(newwidthnback);
                            int margintopback = 0;
                            Rectangle destRectbackit = new Rectangle(MKleft + marginleftback, MKtop + margintopback,
                                backwidth,
                                MKheight);
                            graphics.DrawImage(convertedbackground, destRectbackit);
                        }
                    }
                }

                // The name is printed only for these three MKshowName codes; any other value hides
                // it.
                if (MKshowName == "IL" || MKshowName == "ILF" || MKshowName == "FL")
                {
                    graphics.DrawString(pc.MemberName, mijnFont, kleur, MKleft + MKnaamX, MKtop + MKnaamY);
                }

                if (MKshowAddress)
                {
                    graphics.DrawString(pc.MemberAddress, mijnFont, kleur, MKleft + MKadresX, MKtop + MKadresY);
                }

                if (MKshowPCCity)
                {
                    graphics.DrawString(pc.MemberPCCity, mijnFont, kleur, MKleft + MKpcwoonplaatsX,
                        MKtop + MKpcwoonplaatsY);
                }

                if (MKshowLastname)
                {
                    graphics.DrawString(pc.MemberLastname, mijnFont, kleur, MKleft + MKachternaamX,
                        MKtop + MKachternaamY);
                }

                if (MKshowBirthday)
                {
                    graphics.DrawString(pc.MemberBirthday, mijnFont, kleur, MKleft + MKgebdatumX,
                        MKtop + MKgebdatumY);
                }

                if (MKshowCode)
                {
                    graphics.DrawString(pc.MemberCode, mijnFont, kleur, MKleft + MKnummerX,
                        MKtop + MKnummerY);
                }

                if (MKshowPrefix)
                {
                    graphics.DrawString(pc.MemberPrefix, mijnFont, kleur, MKleft + MKtussenX,
                        MKtop + MKtussenY);
                }

                if (MKshowFirstname)
                {
                    graphics.DrawString(pc.MemberFirstname, mijnFont, kleur, MKleft + MKvoornaamX,
                        MKtop + MKvoornaamY);
                }

                if (MKshowPhoto)
                {
                    // Invalid or null base64 throws here into the outer catch, which abandons the
                    // photo, barcode and QR code for this page.
                    byte[] memberPicture = Convert.FromBase64String(pc.MemberPicture);

                    //-- Create a writeable stream
                    MemoryStream stream = new MemoryStream(memberPicture, 0, memberPicture.Length);
                    stream.Write(memberPicture, 0, memberPicture.Length);
                    //-- Save the stream as an Imageinstance
                    Image img = Image.FromStream(stream, true);

                    //-- Calculating image aspect ratio
                    //  opgepast voor waardes 0 !
                    Int32 imgWidth = img.Width;
                    Int32 imgHeight = img.Height;
                    // These lines fit the photo inside MKfotoW by MKfotoH while keeping its aspect
                    // ratio, using integer arithmetic. For example, a 400x300 photo in a 100x100
                    // box gives 133 and 75. The width is clamped to 100 and the height stays 75.
                    Int32 imgWidth2 = MKfotoH*imgWidth/imgHeight;
                    Int32 imgHeight2 = MKfotoW*imgHeight/imgWidth;

                    // Only one side can exceed its box, so a single clamp suffices.
                    if (imgWidth2 > MKfotoW)
                    {
                        imgWidth2 = MKfotoW;
                    }
                    else if (imgHeight2 > MKfotoH)
                    {
                        imgHeight2 = MKfotoH;
                    }

                    graphics.DrawImage(img, MKleft + MKfotoX, MKtop + MKfotoY, imgWidth2, imgHeight2);
                    img.Dispose();
                    stream.Dispose();
                }


                if (MKshowBarcode)
                {
                    try
                    {
                        // PureBarcode leaves out the human-readable text. The bitmap is stretched
                        // to the configured width and height.
                        var writer = new BarcodeWriter();
                        writer.Format = BarcodeFormat.CODE_39;
                        writer.Options.PureBarcode = true;

                        using (Bitmap bm = writer.Write(pc.MemberBarcode))
                        graphics.DrawImage(bm, MKleft + MKbarcodeX, MKtop + MKbarcodeY, MKbarcodeW, MKbarcodeH);
                    }
                    catch (Exception ex)
                    {
                        // A value the writer rejects is logged here, and printing continues with
                        // the QR code.
                        handleException(ex, "printMagneetkaart barcode");
                    }
                }

                if (MKshowQR)
                {
                    try
                    {
                        var writer2 = new BarcodeWriter();
                        // The QR code uses the writer's default options and is stretched into its
                        // configured box.
                        writer2.Format = BarcodeFormat.QR_CODE;
                        using (Bitmap bm = writer2.Write(pc.MemberQRcode))
                        graphics.DrawImage(bm, MKleft + MKqrX, MKtop + MKqrY, MKqrW, MKqrH);
                    }
                    catch (Exception ex)
                    {
                        handleException(ex, "printMagneetkaart QR");
                    }
                }
                // These run only when drawing completed without reaching the outer catch.
                kleur.Dispose();
                mijnFont.Dispose();
            }
            catch (Exception exc)
            {
                // The outer catch logs the error, then each message from the outermost to the
                // innermost exception.
                handleException(exc, "printMagneetkaart");
                LogIt("Fout bij afdrukken:");
                for (Exception inner = exc; inner != null; inner = inner.InnerException)
                    LogIt(":" + inner.Message);
            }
        }
    }
}
