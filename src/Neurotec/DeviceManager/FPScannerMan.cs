/*
 * Keeps every live fingerprint scanner manager in one static list and fans native scanner plug and
 * unplug notifications out to all of them. A single pair of static native callbacks is registered
 * when the first manager joins the list and cleared when the last one leaves. Each callback first
 * updates every manager's scanner collection under the list lock. It then raises each manager's
 * ScannerAdded or ScannerRemoved event outside that lock, marshalled through the manager's
 * ISynchronizeInvoke when one is set and a different thread is running.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Neurotec.Images;

namespace Neurotec.DeviceManager
{
	public sealed class FPScannerMan : NObject
	{
		[DllImport(NDeviceManager.DllName, CharSet = CharSet.Unicode)]
		private static extern int FPScannerManGetAvailableModules(out IntPtr szValue);

		[DllImport(NDeviceManager.DllName, CharSet = CharSet.Unicode)]
		private static extern int FPScannerManInitializeWithModules([In] byte[] modules);

		[DllImport(NDeviceManager.DllName)]
		private static extern int FPScannerManInitialize();

		[DllImport(NDeviceManager.DllName)]
		private static extern void FPScannerManUninitialize();

		[DllImport(NDeviceManager.DllName)]
		private static extern int FPScannerManSetScannerAddedCallbackEx(FPScannerManScannerCallback pCallback, IntPtr pParam);

		[DllImport(NDeviceManager.DllName)]
		private static extern int FPScannerManSetScannerRemovedCallbackEx(FPScannerManScannerCallback pCallback, IntPtr pParam);

		private bool initialized = false;
		private ISynchronizeInvoke synInvoke;
		private FPScannerCollection scanners;
		private ScannerEventDelegate scannerAddedDelegate;
		private ScannerEventDelegate scannerRemovedDelegate;

		/// <summary>
		/// Held in static fields so the delegates passed to native code stay reachable while they
		/// may be registered; a delegate created inline at the call could be collected while native
		/// code still calls it.
		/// </summary>
		private static FPScannerManScannerCallback scannerAddedCallback = new FPScannerManScannerCallback(OnScannerAdded);
		private static FPScannerManScannerCallback scannerRemovedCallback = new FPScannerManScannerCallback(OnScannerRemoved);

		/// <summary>
		/// Every constructed manager not yet disposed; the list itself is also the lock that
		/// serializes construction, disposal and the collection updates made by the native
		/// callbacks.
		/// </summary>
		internal static List<FPScannerMan> fpScannerMans = new List<FPScannerMan>();

		// The event handlers run outside the lock: a handler invoked on a UI thread that waits for the lock would deadlock.
		internal static FPScanner[] GetScanners(IntPtr hScanner)
		{
			lock (fpScannerMans)
			{
				// One entry per registered manager, in list order, each looked up by handle in
				// that manager's own collection.
				return fpScannerMans.ConvertAll(fpScannerMan => fpScannerMan.Scanners[hScanner]).ToArray();
			}
		}

		private static void OnScannerAdded(IntPtr hScanner, IntPtr pParam)
		{
			FPScannerMan[] managers;
			FPScanner[] scanners;
			lock (fpScannerMans)
			{
				// A snapshot of the managers lets the event loop below run after the lock is
				// released without racing constructors or Dispose.
				managers = fpScannerMans.ToArray();
				scanners = new FPScanner[managers.Length];
				for (int i = 0; i != managers.Length; i++)
				{
					scanners[i] = managers[i].Scanners.OnAdded(hScanner);
				}
			}
			for (int i = 0; i != managers.Length; i++)
			{
				FPScannerMan fpScannerMan = managers[i];
				FPScannerManScannerEventArgs scannerEventArgs = new FPScannerManScannerEventArgs(scanners[i]);

				// The event is raised directly when no synchronizer is given or the caller already
				// runs on its thread; otherwise Invoke blocks this native thread until the handler
				// has run on the synchronizer's thread.
				if ((fpScannerMan.synInvoke == null) || (!fpScannerMan.synInvoke.InvokeRequired))
				{
					fpScannerMan.OnScannerAdded(scannerEventArgs);
				}
				else
				{
					fpScannerMan.synInvoke.Invoke(fpScannerMan.scannerAddedDelegate, new object[] { scannerEventArgs });
				}
			}
		}

		private static void OnScannerRemoved(IntPtr hScanner, IntPtr pParam)
		{
			FPScannerMan[] managers;
			FPScanner[] scanners;
			lock (fpScannerMans)
			{
				managers = fpScannerMans.ToArray();
				scanners = new FPScanner[managers.Length];
				for (int i = 0; i != managers.Length; i++)
				{
					// The scanner is removed without disposing it, so handlers can still read the
					// departing scanner during the event.
					scanners[i] = managers[i].Scanners.OnRemoved(hScanner);
				}
			}
			try
			{
				for (int i = 0; i != managers.Length; i++)
				{
					FPScannerMan fpScannerMan = managers[i];
					FPScannerManScannerEventArgs scannerEventArgs = new FPScannerManScannerEventArgs(scanners[i]);

					if ((fpScannerMan.synInvoke == null) || (!fpScannerMan.synInvoke.InvokeRequired))
					{
						fpScannerMan.OnScannerRemoved(scannerEventArgs);
					}
					else
					{
						fpScannerMan.synInvoke.Invoke(fpScannerMan.scannerRemovedDelegate, new object[] { scannerEventArgs });
					}
				}
			}
			finally
			{
				// Released in finally so each removed scanner is freed even when a handler throws;
				// null entries are skipped.
				for (int i = 0; i != managers.Length; i++)
				{
					if (scanners[i] != null)
					{
						managers[i].ReleaseObject(scanners[i]);
					}
				}
			}
		}

		public static string GetAvailableModules()
		{
			IntPtr szValue;
			// The string comes back in a native allocation, which is freed in finally even if
			// conversion throws.
			NResult.Check(FPScannerManGetAvailableModules(out szValue));
			try
			{
				return NCore.GetStringFromNative(szValue);
			}
			finally
			{
				NCore.Free(szValue);
			}
		}

		private delegate void FPScannerManScannerCallback(IntPtr hScanner, IntPtr pParam);
		private delegate void ScannerEventDelegate(FPScannerManScannerEventArgs ea);

		public FPScannerMan(ISynchronizeInvoke synInvoke)
			: this(null, synInvoke)
		{
		}

		public FPScannerMan(String modules, ISynchronizeInvoke synInvoke)
			: base(IntPtr.Zero, NNativeType.Empty, false)
		{
			lock (fpScannerMans)
			{
				// Native initialization happens once per manager, inside the list lock; if it
				// throws, initialized stays false and the finalizer path does not uninitialize.
				NResult.Check(FPScannerManInitializeWithModules(NCore.GetNativeStringBytes(modules)));
				initialized = true;
				this.synInvoke = synInvoke;
				this.scannerAddedDelegate = new ScannerEventDelegate(OnScannerAdded);
				this.scannerRemovedDelegate = new ScannerEventDelegate(OnScannerRemoved);
				this.scanners = new FPScannerCollection(this);
				fpScannerMans.Add(this);
				// Only the first manager installs the shared callbacks. For example, creating two
				// managers registers them once, and disposing both clears them only on the second
				// Dispose.
				if (fpScannerMans.Count == 1)
				{
					FPScannerManSetScannerAddedCallbackEx(scannerAddedCallback, IntPtr.Zero);
					FPScannerManSetScannerRemovedCallbackEx(scannerRemovedCallback, IntPtr.Zero);
				}
			}
		}

		private FPScannerManScannerEventHandler scannerAdded = null;
		private void OnScannerAdded(FPScannerManScannerEventArgs ea)
		{
			if (scannerAdded != null)
			{
				scannerAdded(this, ea);
			}
		}

		private FPScannerManScannerEventHandler scannerRemoved = null;
		private void OnScannerRemoved(FPScannerManScannerEventArgs ea)
		{
			if (scannerRemoved != null)
			{
				scannerRemoved(this, ea);
			}
		}

		protected override void Dispose(Boolean disposing)
		{
			if (disposing)
			{
				// Under the list lock, so a native callback cannot update this manager's
				// collection while it is being released.
				lock (fpScannerMans)
				{
					ReleaseCollection(scanners);
					fpScannerMans.Remove(this);
					if (fpScannerMans.Count == 0)
					{
						FPScannerManSetScannerAddedCallbackEx(null, IntPtr.Zero);
						FPScannerManSetScannerRemovedCallbackEx(null, IntPtr.Zero);
					}
					// Balances this instance's own initialization, so every manager pairs one
					// initialize with one uninitialize.
					FPScannerManUninitialize();
				}
			}
			else if (initialized)
			{
				// Finalizer path: it leaves the list and the collection alone and only undoes
				// native initialization if the constructor got that far.
				FPScannerManUninitialize();
			}
			scanners = null;
		}

		public FPScannerCollection Scanners
		{
			get
			{
				Check();
				return scanners;
			}
		}

		public event FPScannerManScannerEventHandler ScannerAdded
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				scannerAdded += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				scannerAdded -= value;
			}
		}

		public event FPScannerManScannerEventHandler ScannerRemoved
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				scannerRemoved += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				scannerRemoved -= value;
			}
		}

		/// <summary>
		/// Read-only view of the scanners known to the native module, filled through the count and
		/// index getters given to the base class and kept in step by OnAdded and OnRemoved from the
		/// native callbacks.
		/// </summary>
		public sealed class FPScannerCollection : NObjectStaticReadOnlyCollection<FPScanner>
		{
			private static FPScanner FromHandle(IntPtr handle, NObject owner)
			{
				FPScannerMan fingerprintScannerMan = (FPScannerMan)owner;
				return new FPScanner(handle, fingerprintScannerMan.synInvoke, fingerprintScannerMan);
			}

			[DllImport(NDeviceManager.DllName)]
			private static extern int FPScannerManGetScannerCount(out Int32 value);

			[DllImport(NDeviceManager.DllName)]
			private static extern int FPScannerManGetScanner(Int32 index, out IntPtr value);

			[DllImport(NDeviceManager.DllName, CharSet = CharSet.Unicode)]
			private static extern int FPScannerManGetScannerById([In] byte[] id, out IntPtr value);

			internal FPScannerCollection(FPScannerMan owner)
				: base(owner, FPScannerManGetScannerCount, FPScannerManGetScanner, FromHandle)
			{
			}

			internal FPScanner OnAdded(IntPtr hScanner)
			{
				return this.AddItem(hScanner);
			}

			internal FPScanner OnRemoved(IntPtr hScanner)
			{
				return RemoveItemNoDispose(IndexOf(hScanner));
			}

			/// <summary>
			/// Linear, case-sensitive match on Id; returns -1 when no scanner has that id.
			/// </summary>
			public int IndexOf(String id)
			{
				int i = 0;
				foreach (FPScanner scanner in this)
				{
					if (scanner.Id == id)
					{
						return i;
					}
					i++;
				}
				return -1;
			}

			/// <summary>
			/// Same linear search as IndexOf, but yields the scanner itself, or null when none
			/// matches.
			/// </summary>
			public FPScanner this[String id]
			{
				get
				{
					foreach (FPScanner scanner in this)
					{
						if (scanner.Id == id)
						{
							return scanner;
						}
					}
					return null;
				}
			}
		}
	}

	public delegate void FPScannerManScannerEventHandler(Object sender, FPScannerManScannerEventArgs e);
}
