/*
 * Wraps native iris cameras and delivers their captured iris pairs as IrisesAcquired events.
 * IrisCameraMan initializes the native module per instance, joins a static list, and exposes its
 * cameras through a read-only collection built by FromHandle. One static native callback receives
 * each acquisition, finds the matching camera in every manager's collection and wraps the two
 * image handles. It raises each camera's event directly or through its ISynchronizeInvoke, then
 * disposes the images. StopCapturing and the callback coordinate through a per-camera flag and
 * lock, so stopping on the synchronizer's thread does not wait on a marshalled event.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Neurotec.Images;

namespace Neurotec.DeviceManager
{
	/// <summary>
	/// Carries the left and right images of one acquisition. Either may be null when no handle came
	/// back for that eye. When IrisCamera's callback raises the event, both images are disposed
	/// once the handlers return, so a handler must copy any image it needs to keep.
	/// </summary>
	[Serializable]
	public class IrisCameraIrisesAcquiredEventArgs : EventArgs
	{
		private NGrayscaleImage leftIris;
		private NGrayscaleImage rightIris;

		public IrisCameraIrisesAcquiredEventArgs(NGrayscaleImage leftIris, NGrayscaleImage rightIris)
		{
			this.leftIris = leftIris;
			this.rightIris = rightIris;
		}

		public NGrayscaleImage LeftIris
		{
			get
			{
				return leftIris;
			}
		}

		public NGrayscaleImage RightIris
		{
			get
			{
				return rightIris;
			}
		}
	}

	public sealed class IrisCamera : NObject
	{
		[DllImport(NDeviceManager.DllName)]
		private static extern IntPtr IrisCameraTypeOf();

		[DllImport(NDeviceManager.DllName, CharSet = CharSet.Unicode)]
		private static extern int IrisCameraGetId(IntPtr hCamera, [Out] byte[] value);

		[DllImport(NDeviceManager.DllName)]
		private static extern int IrisCameraIsCapturing(IntPtr hCamera, out bool value);

		[DllImport(NDeviceManager.DllName)]
		private static extern int IrisCameraStartCapturing(IntPtr hCamera);

		[DllImport(NDeviceManager.DllName)]
		private static extern int IrisCameraSetIrisesAcquiredCallback(IntPtr hCamera, IrisCameraIrisesAcquiredCallback pCallback, IntPtr pParam);

		[DllImport(NDeviceManager.DllName)]
		private static extern int IrisCameraStopCapturing(IntPtr hCamera);

		[DllImport(NDeviceManager.DllName)]
		private static extern int IrisCameraGetImages(IntPtr hCamera, out IntPtr hLeftIris, out IntPtr hRightIris);

		public static readonly NNativeType NativeType = new NNativeType(IrisCameraTypeOf());
		private ISynchronizeInvoke synInvoke;
		private String id;
		private IrisesAcquiredEventDelegate irisesAcquiredDelegate;
		/// <summary>
		/// Set by StopCapturing so the callback stops marshalling new events and StartCapturing
		/// refuses to run.
		/// </summary>
		private bool isStopping;
		/// <summary>
		/// Held while an event is being marshalled and while stopping; each side only tries to
		/// enter it and never waits.
		/// </summary>
		private object synInvokeLock;

		private static void OnIrisesAcquired(IntPtr hCamera, IntPtr hLeftIris, IntPtr hRightIris, IntPtr pParam)
		{
			IrisCamera[] irisCameras;
			// The event handlers run outside the lock: a handler invoked on a UI thread that waits for the lock would deadlock.
			lock (IrisCameraMan.irisCameraMans)
			{
				// One entry per manager, in list order, each being that manager's camera for this
				// handle.
				irisCameras = IrisCameraMan.irisCameraMans.ConvertAll(irisCameraMan => irisCameraMan.Cameras[hCamera]).ToArray();
			}
			// A zero handle becomes a null image rather than a wrapper.
			NGrayscaleImage leftIris = hLeftIris == IntPtr.Zero ? null : (NGrayscaleImage)NImage.FromHandle(hLeftIris, false);
			try
			{
				NGrayscaleImage rightIris = hRightIris == IntPtr.Zero ? null : (NGrayscaleImage)NImage.FromHandle(hRightIris, false);
				try
				{
					IrisCameraIrisesAcquiredEventArgs ea = new IrisCameraIrisesAcquiredEventArgs(leftIris, rightIris);

					foreach (IrisCamera irisCamera in irisCameras)
					{
						if (irisCamera.synInvoke == null || !irisCamera.synInvoke.InvokeRequired)
						{
							irisCamera.OnIrisesAcquired(ea);
						}
						else if (!irisCamera.isStopping)
						{
							// TryEnter instead of a blocking lock: if StopCapturing holds the
							// lock, this acquisition is dropped for that camera rather than
							// waiting on a thread that Invoke needs. Events raised directly are
							// not gated by the flag or the lock.
							if (Monitor.TryEnter(irisCamera.synInvokeLock))
							{
								try
								{
									irisCamera.synInvoke.Invoke(irisCamera.irisesAcquiredDelegate, new object[] { ea });
								}
								finally
								{
									Monitor.Exit(irisCamera.synInvokeLock);
								}
							}
						}
					}
				}
				finally
				{
					// Disposed in finally so both images are released after the handlers run,
					// whether or not one throws.
					if (rightIris != null)
					{
						rightIris.Dispose();
					}
				}
			}
			finally
			{
				if (leftIris != null)
				{
					leftIris.Dispose();
				}
			}
		}

		private delegate void EventDelegate(EventArgs ea);
		private delegate void IrisesAcquiredEventDelegate(IrisCameraIrisesAcquiredEventArgs ea);
		private delegate void IrisCameraIrisesAcquiredCallback(IntPtr hCamera, IntPtr hLeftIris, IntPtr hRightIris, IntPtr pParam);

		/// <summary>
		/// Static so the delegate handed to native code stays reachable for the life of the
		/// process.
		/// </summary>
		private static IrisCameraIrisesAcquiredCallback irisesAcquiredCallback = new IrisCameraIrisesAcquiredCallback(OnIrisesAcquired);

		internal IrisCamera(IntPtr handle, ISynchronizeInvoke synInvoke, IrisCameraMan owner)
			: base(handle, NativeType, false)
		{
			base.Owner = owner;
			this.synInvoke = synInvoke;
			id = NCore.GetNativeString(IrisCameraGetId, this);
			irisesAcquiredDelegate = new IrisesAcquiredEventDelegate(OnIrisesAcquired);
			isStopping = false;
			synInvokeLock = new object();
			// The shared callback is set on this camera's handle only while the manager list is
			// empty.
			if (IrisCameraMan.irisCameraMans.Count == 0)
			{
				IrisCameraSetIrisesAcquiredCallback(handle, irisesAcquiredCallback, IntPtr.Zero);
			}
		}

		private IrisCameraIrisesAcquiredEventHandler irisesAcquired = null;
		private void OnIrisesAcquired(IrisCameraIrisesAcquiredEventArgs ea)
		{
			if (irisesAcquired != null)
			{
				irisesAcquired(this, ea);
			}
		}

		protected override void Dispose(bool disposing)
		{
			// The callback is cleared only when exactly one manager remains in the list.
			if (disposing && IrisCameraMan.irisCameraMans.Count == 1)
			{
				IrisCameraSetIrisesAcquiredCallback(Handle, null, IntPtr.Zero);
			}
			base.Dispose(disposing);
		}

		public override string ToString()
		{
			return id;
		}

		public void StartCapturing()
		{
			if (isStopping)
			{
				throw new InvalidOperationException("IrisCamera is stopping");
			}
			NResult.Check(IrisCameraStartCapturing(Handle));
			GC.KeepAlive(this);
		}

		public bool StopCapturing()
		{
			// Set before taking the lock, so any callback arriving meanwhile skips marshalling.
			isStopping = true;
			// Returns false without stopping when the lock is held, which happens while an event
			// is being marshalled to the synchronizer.
			if (Monitor.TryEnter(synInvokeLock))
			{
				try
				{
					NResult.Check(IrisCameraStopCapturing(Handle));
					GC.KeepAlive(this);
					return true;
				}
				finally
				{
					// Cleared in finally, so a failed native stop still lets StartCapturing run
					// again.
					isStopping = false;
					Monitor.Exit(synInvokeLock);
				}
			}
			return false;
		}

		public void GetImages(out NImage leftIris, out NImage rightIris)
		{
			leftIris = null;
			rightIris = null;
			IntPtr hLeftIris;
			IntPtr hRightIris;
			NResult.Check(IrisCameraGetImages(Handle, out hLeftIris, out hRightIris));
			GC.KeepAlive(this);
			// If wrapping either handle throws, the handle already wrapped is disposed and the
			// unwrapped raw handle is freed before rethrowing; on success the caller receives both
			// images.
			try
			{
				leftIris = hLeftIris == IntPtr.Zero ? null : NImage.FromHandle(hLeftIris);
				rightIris = hRightIris == IntPtr.Zero ? null : NImage.FromHandle(hRightIris);
			}
			catch
			{
				if (leftIris == null)
				{
					Free(hLeftIris);
				}
				else
				{
					leftIris.Dispose();
				}
				if (rightIris == null)
				{
					Free(hRightIris);
				}
				else
				{
					rightIris.Dispose();
				}
				throw;
			}
		}

		public IrisCameraMan Owner
		{
			get
			{
				return (IrisCameraMan)base.Owner;
			}
		}

		public String Id
		{
			get
			{
				return id;
			}
		}

		public bool IsCapturing
		{
			get
			{
				bool value;
				// Queried from native code on every read; nothing is cached.
				NResult.Check(IrisCameraIsCapturing(Handle, out value));
				GC.KeepAlive(this);
				return value;
			}
		}

		public event IrisCameraIrisesAcquiredEventHandler IrisesAcquired
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				irisesAcquired += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				irisesAcquired -= value;
			}
		}
	}

	/// <summary>
	/// Registers no callbacks itself; its cameras do that in their constructor and Dispose. Each
	/// instance initializes the native module and uninitializes it on disposal, and the finalizer
	/// path does so only if initialization succeeded.
	/// </summary>
	public sealed class IrisCameraMan : NObject
	{
		[DllImport(NDeviceManager.DllName)]
		private static extern int IrisCameraManInitialize();

		[DllImport(NDeviceManager.DllName)]
		private static extern void IrisCameraManUninitialize();

		private bool initialized = false;
		private ISynchronizeInvoke synInvoke;
		private IrisCameraCollection cameras;

		internal static List<IrisCameraMan> irisCameraMans = new List<IrisCameraMan>();

		public IrisCameraMan(ISynchronizeInvoke synInvoke)
			: base(IntPtr.Zero, NNativeType.Empty, false)
		{
			lock (irisCameraMans)
			{
				NResult.Check(IrisCameraManInitialize());
				initialized = true;
				this.synInvoke = synInvoke;
				cameras = new IrisCameraCollection(this);
				irisCameraMans.Add(this);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				lock (irisCameraMans)
				{
					// Cameras are released under the list lock, so the static callback cannot look
					// up this manager's cameras while they are being torn down.
					ReleaseCollection(cameras);
					irisCameraMans.Remove(this);
					IrisCameraManUninitialize();
				}
			}
			else if (initialized)
			{
				IrisCameraManUninitialize();
			}
			cameras = null;
		}

		public IrisCameraCollection Cameras
		{
			get
			{
				Check();
				return cameras;
			}
		}

		[Obsolete("Use Cameras instead.")]
		public IrisCameraCollection IrisCameras
		{
			get
			{
				return Cameras;
			}
		}

		/// <summary>
		/// Read-only view of the cameras known to the native module, filled through the count and
		/// index getters given to the base class; each camera gets its manager's synchronizer.
		/// </summary>
		public sealed class IrisCameraCollection : NObjectStaticReadOnlyCollection<IrisCamera>
		{
			private static IrisCamera FromHandle(IntPtr handle, NObject owner)
			{
				IrisCameraMan irisCameraMan = (IrisCameraMan)owner;
				return new IrisCamera(handle, irisCameraMan.synInvoke, irisCameraMan);
			}

			[DllImport(NDeviceManager.DllName)]
			private static extern int IrisCameraManGetCameraCount(out Int32 value);

			[DllImport(NDeviceManager.DllName)]
			private static extern int IrisCameraManGetCamera(Int32 index, out IntPtr value);

			[DllImport(NDeviceManager.DllName, CharSet = CharSet.Unicode)]
			private static extern int IrisCameraManGetCameraById([In] byte[] id, out IntPtr value);

			internal IrisCameraCollection(IrisCameraMan owner)
				: base(owner, IrisCameraManGetCameraCount, IrisCameraManGetCamera, FromHandle)
			{
			}

			/// <summary>
			/// Linear, case-sensitive Id match; returns -1 when no camera has that id.
			/// </summary>
			public int IndexOf(String id)
			{
				int i = 0;
				foreach (IrisCamera camera in this)
				{
					if (camera.Id == id)
					{
						return i;
					}
					i++;
				}
				return -1;
			}

			/// <summary>
			/// Returns the first camera with that Id, or null.
			/// </summary>
			public IrisCamera this[String id]
			{
				get
				{
					foreach (IrisCamera camera in this)
					{
						if (camera.Id == id)
						{
							return camera;
						}
					}
					return null;
				}
			}
		}
	}
}
