namespace LorsaVex.Shell.Classes
{
    public class TaxAmounts
    {
        public decimal Tax { get; set; }
        public decimal Amount { get; set; }

        public TaxAmounts(decimal tax)
        {
            Tax = tax;
        }
    }
}
