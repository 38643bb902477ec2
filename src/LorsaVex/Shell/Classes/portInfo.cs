namespace LorsaVex.Shell.Classes
{
    public class portInfo
    {
        public bool Balie { get; set; }
        public bool Toekennen { get; set; }
        public bool Kassa { get; set; }

        public portInfo(bool balie, bool toekennen, bool kassa)
        {
            Balie = balie;
            Toekennen = toekennen;
            Kassa = kassa;
        }
    }
}
