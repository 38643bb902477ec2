using Neurotec.Licensing;

namespace LorsaVex.Shell.Classes
{
    public static class VingerscanUtils
    {
        private const string LicentieServer = "/local";
        private const string LicentiePoort = "5000";
        private const string Componenten = "Biometrics.FingerExtraction,Biometrics.FingerMatching,Devices.FingerScanners";

        // De componenten als één string, of null wanneer de licentieserver weigert
        public static string ObtainLicenses()
        {
            if (NLicense.ObtainComponents(LicentieServer, LicentiePoort, Componenten))
            {
                return Componenten;
            }
            return null;
        }

        public static void ReleaseLicenses(string licenses)
        {
            if (string.IsNullOrEmpty(licenses))
            {
                return;
            }
            NLicense.ReleaseComponents(licenses);
        }
    }
}
