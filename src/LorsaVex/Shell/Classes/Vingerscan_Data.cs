using Neurotec.Biometrics;

namespace LorsaVex.Shell.Classes
{
    public static class Vingerscan_Data
    {
        // De matcher waarmee een gescande vinger tegen de bekende vingers wordt gezocht
        public static NFMatcher NMatcher { get; set; }
    }
}
