namespace LorsaVex.Shell.Classes
{
    public class CashRegisterTicketArticleClass
    {
        public decimal Amount { get; set; }
        public int ArticleCount { get; set; }
        public string Description { get; set; }
        public decimal? Tax { get; set; }
    }
}
