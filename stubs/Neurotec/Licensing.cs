// Stands in for Neurotechnology's licence server (Neurotec.Licensing.NLicense): this machine has
// no licence server, so obtaining always refuses; releasing gives back only what was obtained.
using System;
using System.Collections.Generic;

namespace Neurotec.Licensing
{
	public static class NLicense
	{
		private static readonly HashSet<string> obtained = new HashSet<string>();

		public static bool ObtainComponents(string address, string port, string components)
		{
			return false;
		}

		public static void ReleaseComponents(string components)
		{
			lock (obtained)
			{
				obtained.ExceptWith(components.Split(','));
			}
		}
	}
}
