/*
 * Exposes the native templates library's information to managed code by passing a P/Invoke entry
 * point to NLibraryInfo.Retrieve.
 */
using System;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Templates library.
	/// </summary>
	public static class NTemplates
	{
		/// <summary>
		/// DllImport resolves this name to the platform's native library file when a call first
		/// needs it.
		/// </summary>
		public const string DllName = "NTemplates";

		#region P/Invoke

		[System.Runtime.InteropServices.DllImport(DllName, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
		private static extern int NTemplatesGetInfo(IntPtr pValue);

		#endregion

		public static NLibraryInfo GetInfo()
		{
			return NLibraryInfo.Retrieve(NTemplatesGetInfo);
		}
	}
}
