using System;
using System.Drawing.Printing;

namespace LorsaVex.Shell.Classes
{
    public class MyPrintClass : PrintDocument
    {
        public string LicenseName { get; set; }
        public string LicenseAddress { get; set; }
        public string LicenseZip { get; set; }
        public string LicensePlace { get; set; }
        public decimal PaymentAmount { get; set; }
        public DateTime PaymentDate { get; set; }
        public string PaymentDescription { get; set; }
        public decimal Tax { get; set; }
        public string MemberName { get; set; }

        public string MemberAddress { get; set; }
        public string MemberPCCity { get; set; }
        public string MemberBarcode { get; set; }
        public string MemberQRcode { get; set; }
        public string MemberPicture { get; set; }
        public string MemberLastname { get; set; }
        public string MemberBirthday { get; set; }
        public string MemberCode { get; set; }
        public string MemberPrefix { get; set; }
        public string MemberFirstname { get; set; }
    }
}
