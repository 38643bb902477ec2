/*
 * Wraps native fingerprint scanners and turns their native callbacks into .NET events. Four static
 * callbacks are registered with the native library. When one fires, its static handler asks
 * FPScannerMan.GetScanners for the FPScanner objects matching the handle and raises the event on
 * each: directly, or through that scanner's ISynchronizeInvoke when another thread is required.
 * Finger and image events use a blocking Invoke gated by isStopping and synInvokeLock.
 * StopCapturing takes the same lock, so it does not run while such an Invoke is in progress. The
 * scanned image is disposed as soon as every handler has returned.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Threading;
using Neurotec;
using Neurotec.Images;

namespace Neurotec.DeviceManager
{
	/// <summary>
	/// The image is disposed right after the event has been raised on every scanner, so handlers
	/// must copy anything they keep.
	/// </summary>
	[Serializable()]
	public class FPScannerImageScannedEventArgs : EventArgs
	{
		#region Private fields

		private NGrayscaleImage image;

		#endregion

		#region Constructor

		public FPScannerImageScannedEventArgs(NGrayscaleImage image)
		{
			this.image = image;
		}

		#endregion

		#region Public properties

		public NGrayscaleImage Image
		{
			get { return image; }
		}

		#endregion
	}

	/// <summary>
	/// Carries the FPScanner that a scanner-manager event refers to.
	/// </summary>
	[Serializable()]
	public class FPScannerManScannerEventArgs : EventArgs
	{
		#region Private fields

		private FPScanner scanner;

		#endregion

		#region Constructor

		public FPScannerManScannerEventArgs(FPScanner scanner)
		{
			this.scanner = scanner;
		}

		#endregion

		#region Public properties

		public FPScanner Scanner
		{
			get { return scanner; }
		}

		#endregion
	}

	public sealed class FPScanner : NObject
	{
		#region Static fields

		/// <summary>
		/// Evaluated at type initialization through native FPScannerTypeOf, like Camera.NativeType.
		/// </summary>
		public static readonly NNativeType NativeType = new NNativeType(FPScannerTypeOf());

		#endregion

		#region Imports

		[DllImport(NDeviceManager.DllName)]
		private static extern IntPtr FPScannerTypeOf();

		[DllImport(NDeviceManager.DllName, CharSet = CharSet.Unicode)]
		private static extern int FPScannerGetId(IntPtr hScanner, [Out] byte[] value);

		[DllImport(NDeviceManager.DllName)]
		private static extern int FPScannerIsCapturing(IntPtr hScanner, out bool value);

		[DllImport(NDeviceManager.DllName)]
		private static extern int FPScannerSetIsCapturingChangedCallback(IntPtr hScanner, FPScannerCallback pCallback, IntPtr pParam);

		[DllImport(NDeviceManager.DllName)]
		private static extern int FPScannerSetFingerPlacedCallback(IntPtr hScanner, FPScannerCallback pCallback, IntPtr pParam);

		[DllImport(NDeviceManager.DllName)]
		private static extern int FPScannerSetFingerRemovedCallback(IntPtr hScanner, FPScannerCallback pCallback, IntPtr pParam);

		[DllImport(NDeviceManager.DllName)]
		private static extern int FPScannerSetImageScannedCallback(IntPtr hScanner, FPScannerImageScannedCallback pCallback, IntPtr pParam);

		[DllImport(NDeviceManager.DllName)]
		private static extern int FPScannerStartCapturing(IntPtr hScanner);

		[DllImport(NDeviceManager.DllName)]
		private static extern int FPScannerStartCapturingForOneImage(IntPtr hScanner);

		[DllImport(NDeviceManager.DllName)]
		private static extern int FPScannerStopCapturing(IntPtr hScanner);

		#endregion

		#region Event handlers

		/// <summary>
		/// Unlike the other three handlers, this one posts with BeginInvoke and does not wait, and
		/// it ignores isStopping and the lock.
		/// </summary>
		private static void OnIsCapturingChanged(IntPtr hScanner, IntPtr pParam)
		{
			EventArgs ea = EventArgs.Empty;
			foreach (FPScanner scanner in FPScannerMan.GetScanners(hScanner))
			{
				if (scanner.synInvoke == null || !scanner.synInvoke.InvokeRequired) scanner.OnIsCapturingChanged(ea);
				else scanner.synInvoke.BeginInvoke(scanner.isCapturingChangedDelegate, new object[] { ea });
			}
		}

		/// <summary>
		/// Calls the handler directly when there is no synInvoke or the caller is already on its
		/// thread. Otherwise it makes a blocking Invoke only if the scanner isn't stopping and the
		/// lock is free; in any other case the event is dropped for that scanner.
		/// </summary>
		private static void OnFingerPlaced(IntPtr hScanner, IntPtr pParam)
		{
			EventArgs ea = EventArgs.Empty;
			foreach (FPScanner scanner in FPScannerMan.GetScanners(hScanner))
			{
				if (scanner.synInvoke == null || !scanner.synInvoke.InvokeRequired)
				{
					scanner.OnFingerPlaced(ea);
				}
				else
				{
					if (!scanner.isStopping)
					{
						if (Monitor.TryEnter(scanner.synInvokeLock))
						{
							try
							{
								scanner.synInvoke.Invoke(scanner.fingerPlacedDelegate, new object[] { ea });
							}
							finally
							{
								Monitor.Exit(scanner.synInvokeLock);
							}
						}
					}
				}
			}
		}

		private static void OnFingerRemoved(IntPtr hScanner, IntPtr pParam)
		{
			EventArgs ea = EventArgs.Empty;
			foreach (FPScanner scanner in FPScannerMan.GetScanners(hScanner))
			{
				if (scanner.synInvoke == null || !scanner.synInvoke.InvokeRequired)
				{
					scanner.OnFingerRemoved(ea);
				}
				else
				{
					if (!scanner.isStopping)
					{
						if (Monitor.TryEnter(scanner.synInvokeLock))
						{
							try
							{
								scanner.synInvoke.Invoke(scanner.fingerRemovedDelegate, new object[] { ea });
							}
							finally
							{
								Monitor.Exit(scanner.synInvokeLock);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The try starts after the cast, and the finally disposes the image only once all scanners
		/// have been notified, because the Invoke calls inside are synchronous.
		/// </summary>
		private static void OnImageScanned(IntPtr hScanner, IntPtr hImage, IntPtr pParam)
		{
			NGrayscaleImage image = (NGrayscaleImage)NImage.FromHandle(hImage, false);
			try
			{
				FPScannerImageScannedEventArgs ea = new FPScannerImageScannedEventArgs(image);
				foreach (FPScanner scanner in FPScannerMan.GetScanners(hScanner))
				{
					if (scanner.synInvoke == null || !scanner.synInvoke.InvokeRequired)
					{
						scanner.OnImageScanned(ea);
					}
					else
					{
						if (!scanner.isStopping)
						{
							if (Monitor.TryEnter(scanner.synInvokeLock))
							{
								try
								{
									scanner.synInvoke.Invoke(scanner.imageScannedDelegate, new object[] { ea });
								}
								finally
								{
									Monitor.Exit(scanner.synInvokeLock);
								}
							}
						}
					}
				}
			}
			finally
			{
				if (image != null)
				{
					image.Dispose();
				}
			}
		}

		#endregion

		#region Fields

		private ISynchronizeInvoke synInvoke;
		private string id;

		#region Event delegates

		/// <summary>
		/// Signatures of the native callbacks; pParam is always registered as IntPtr.Zero here.
		/// </summary>
		private delegate void FPScannerCallback(IntPtr hScanner, IntPtr pParam);
		private delegate void FPScannerImageScannedCallback(IntPtr hScanner, IntPtr hImage, IntPtr pParam);

		private delegate void EventDelegate(EventArgs ea);
		private delegate void ImageScannedEventDelegate(FPScannerImageScannedEventArgs ea);

		#endregion

		#region Static fields

		/// <summary>
		/// Static fields keep these delegates reachable, so the garbage collector cannot collect
		/// them while native code holds their function pointers.
		/// </summary>
		private static FPScannerCallback isCapturingChangedCallback = new FPScannerCallback(OnIsCapturingChanged);
		private static FPScannerCallback fingerPlacedCallback = new FPScannerCallback(OnFingerPlaced);
		private static FPScannerCallback fingerRemovedCallback = new FPScannerCallback(OnFingerRemoved);
		private static FPScannerImageScannedCallback imageScannedCallback = new FPScannerImageScannedCallback(OnImageScanned);

		#endregion

		#region Instance fields

		/// <summary>
		/// Created once per instance in the constructor as the targets for synInvoke.Invoke and
		/// BeginInvoke.
		/// </summary>
		private EventDelegate isCapturingChangedDelegate;
		private EventDelegate fingerPlacedDelegate;
		private EventDelegate fingerRemovedDelegate;
		private ImageScannedEventDelegate imageScannedDelegate;

		/// <summary>
		/// isStopping blocks new marshalled finger and image events; synInvokeLock is held by a
		/// callback thread for the whole of a blocking Invoke.
		/// </summary>
		private bool isStopping;
		private Object synInvokeLock;

		private EventHandler isCapturingChanged;
		private EventHandler fingerPlaced;
		private EventHandler fingerRemoved;
		private FPScannerImageScannedEventHandler imageScanned;

		#endregion

		#endregion

		#region Constructors

		internal FPScanner(IntPtr handle, ISynchronizeInvoke synInvoke, FPScannerMan owner)
			: base(handle, NativeType, false)
		{
			base.Owner = owner;
			this.synInvoke = synInvoke;
			this.id = NCore.GetNativeString(new NCore.GetNativeStringWithHandle(FPScannerGetId), this);
			isCapturingChangedDelegate = new EventDelegate(OnIsCapturingChanged);
			fingerPlacedDelegate = new EventDelegate(OnFingerPlaced);
			fingerRemovedDelegate = new EventDelegate(OnFingerRemoved);
			imageScannedDelegate = new ImageScannedEventDelegate(OnImageScanned);
			isStopping = false;
			synInvokeLock = new Object();
			// Registers the shared static callbacks on this handle only when
			// FPScannerMan.fpScannerMans is empty at construction time.
			if (FPScannerMan.fpScannerMans.Count == 0)
			{
				FPScannerSetIsCapturingChangedCallback(handle, isCapturingChangedCallback, IntPtr.Zero);
				FPScannerSetFingerPlacedCallback(handle, fingerPlacedCallback, IntPtr.Zero);
				FPScannerSetFingerRemovedCallback(handle, fingerRemovedCallback, IntPtr.Zero);
				FPScannerSetImageScannedCallback(handle, imageScannedCallback, IntPtr.Zero);
			}
		}

		private void OnIsCapturingChanged(EventArgs ea)
		{
			if (isCapturingChanged != null) isCapturingChanged(this, ea);
		}

		private void OnFingerPlaced(EventArgs ea)
		{
			if (fingerPlaced != null) fingerPlaced(this, ea);
		}

		private void OnFingerRemoved(EventArgs ea)
		{
			if (fingerRemoved != null) fingerRemoved(this, ea);
		}

		private void OnImageScanned(FPScannerImageScannedEventArgs ea)
		{
			if (imageScanned != null) imageScanned(this, ea);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Clears the native callbacks only on an explicit Dispose and only when exactly
				// one FPScannerMan is registered.
				if (FPScannerMan.fpScannerMans.Count == 1)
				{
					FPScannerSetIsCapturingChangedCallback(Handle, null, IntPtr.Zero);
					FPScannerSetFingerPlacedCallback(Handle, null, IntPtr.Zero);
					FPScannerSetFingerRemovedCallback(Handle, null, IntPtr.Zero);
					FPScannerSetImageScannedCallback(Handle, null, IntPtr.Zero);
				}
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Properties

		public FPScannerMan Owner
		{
			get { return (FPScannerMan)base.Owner; }
		}

		public string Id
		{
			get { return id; }
		}

		public bool IsCapturing
		{
			get { bool value; NResult.Check(FPScannerIsCapturing(Handle, out value)); GC.KeepAlive(this); return value; }
		}

		#endregion

		#region Events

		#region IsCapturingChanged

		/// <summary>
		/// The Synchronized accessors lock on this instance, so concurrent subscribe and
		/// unsubscribe calls don't lose handlers.
		/// </summary>
		public event EventHandler IsCapturingChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { isCapturingChanged += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { isCapturingChanged -= value; }
		}

		#endregion

		#region FingerPlaced

		public event EventHandler FingerPlaced
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { fingerPlaced += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { fingerPlaced -= value; }
		}

		#endregion

		#region FingerRemoved

		public event EventHandler FingerRemoved
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { fingerRemoved += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { fingerRemoved -= value; }
		}

		#endregion

		#region ImageScanned

		public event FPScannerImageScannedEventHandler ImageScanned
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { imageScanned += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { imageScanned -= value; }
		}

		#endregion

		#endregion

		#region Public methods

		public override string ToString()
		{
			return id;
		}

		public void StartCapturing()
		{
			// Refuses to start while a StopCapturing call is in progress or has returned false.
			if (isStopping) throw new InvalidOperationException("FPScanner is stopping");
			NResult.Check(FPScannerStartCapturing(Handle));
			GC.KeepAlive(this);
		}

		public void StartCapturingForOneImage()
		{
			if (isStopping) throw new InvalidOperationException("FPScanner is stopping");
			NResult.Check(FPScannerStartCapturingForOneImage(Handle));
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns false without calling native stop if a callback thread holds synInvokeLock, for
		/// example when StopCapturing runs from a FingerPlaced handler that was marshalled through
		/// Invoke. In that case isStopping stays true, so the Start methods keep throwing until a
		/// later StopCapturing succeeds. If the native stop fails, the finally clears isStopping
		/// and releases the lock before the exception propagates.
		/// </summary>
		public bool StopCapturing()
		{
			isStopping = true;
			if (Monitor.TryEnter(synInvokeLock))
			{
				try
				{
					NResult.Check(FPScannerStopCapturing(Handle));
					GC.KeepAlive(this);
				}
				finally
				{
					isStopping = false;
					Monitor.Exit(synInvokeLock);
				}
			}
			else
			{
				return false;
			}
			return true;
		}

		#endregion
	}
}
