using System;
using System.Collections.Generic;

namespace LorsaVex.Shell.Classes
{
    public class CashRegisterTicketClass
    {
        public string LicenseName { get; set; }
        public string LicenseAddress { get; set; }
        public string LicenseZip { get; set; }
        public string LicensePlace { get; set; }
        public DateTime PaymentDate { get; set; }
        public string MemberName { get; set; }
        public List<CashRegisterTicketArticleClass> Articles { get; set; }

        public DateTime datumVan { get; set; }
        public DateTime datumTot { get; set; }
        public decimal totaal { get; set; }
    }
}
