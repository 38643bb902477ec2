// Stands in for Neurotechnology's licence server (Neurotec.Licensing.NLicense): this machine has
// no licence server, so obtaining always refuses; releasing has nothing to give back.
namespace Neurotec.Licensing
{
	public static class NLicense
	{
		public static bool ObtainComponents(string address, string port, string components)
		{
			return false;
		}

		public static void ReleaseComponents(string components)
		{
		}
	}
}
