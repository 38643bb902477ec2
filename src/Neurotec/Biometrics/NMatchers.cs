using System;
using System.Runtime.InteropServices;
using Neurotec;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// A collection of global NMatchers functions and properties.
	/// </summary>
	public static class NMatchers
	{
		/// <summary>
		/// Name of matchers library.
		/// </summary>
		public const string DllName = "NMatchers";

		/// <summary>
		/// Bound lazily from the native NMatchers library, so a missing library only fails when
		/// GetInfo is called.
		/// </summary>
		[DllImport(DllName, CharSet = CharSet.Unicode)]
		static extern int NMatchersGetInfo(IntPtr pValue);

		/// <summary>
		/// Gets version of NMatchers.
		/// </summary>
		/// <returns>NMatchers version.</returns>
		public static NLibraryInfo GetInfo()
		{
			// The native function is passed itself, not called here, so Retrieve supplies the
			// pointer it fills.
			return NLibraryInfo.Retrieve(NMatchersGetInfo);
		}
	}
}
