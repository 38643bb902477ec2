/*
 * Names the native library that every DllImport in these device classes binds to, and returns its
 * library information by handing the native getter to NLibraryInfo.Retrieve.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec;

namespace Neurotec.DeviceManager
{
	public static class NDeviceManager
	{
		public const string DllName = "NDeviceManager";

		[DllImport(DllName, CharSet = CharSet.Unicode)]
		private static extern int NDeviceManagerGetInfo(IntPtr pValue);

		public static NLibraryInfo GetInfo()
		{
			return NLibraryInfo.Retrieve(new NLibraryGetInfo(NDeviceManagerGetInfo));
		}
	}

	public delegate void FPScannerImageScannedEventHandler(Object sender, FPScannerImageScannedEventArgs ea);
	public delegate void IrisCameraIrisesAcquiredEventHandler(Object sender, IrisCameraIrisesAcquiredEventArgs ea);
}
