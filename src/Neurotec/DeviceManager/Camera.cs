/*
 * Wraps the native device manager's cameras for .NET. CameraMan starts the native camera subsystem
 * and exposes a read-only CameraCollection that builds a Camera around each native handle, passing
 * along the manager's ISynchronizeInvoke. Each Camera gets and sets its settings through native
 * calls: some have their own exports, the rest use the inherited GetParameter/SetParameter keyed
 * by the ushort codes below. A CameraMan must be constructed before cameras are listed. Disposing
 * it releases the collection and uninitializes the subsystem, all under a lock on the static
 * cameraMans list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;
using Neurotec;
using Neurotec.Images;
using System.Runtime.CompilerServices;

namespace Neurotec.DeviceManager
{
	/// <summary>
	/// The three fields are marshalled to and from the native format calls in declaration order
	/// (the default sequential layout), so reordering, retyping or adding fields changes what
	/// native code reads and writes.
	/// </summary>
	[Serializable()]
	public struct CameraVideoFormat
	{
		#region Private fields

		private int frameWidth;
		private int frameHeight;
		private float frameRate;

		#endregion

		#region Public properties

		public int FrameWidth
		{
			get { return frameWidth; }
			set { frameWidth = value; }
		}

		public int FrameHeight
		{
			get { return frameHeight; }
			set { frameHeight = value; }
		}

		public float FrameRate
		{
			get { return frameRate; }
			set { frameRate = value; }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// The rate is shown only when positive: 640, 480, 30 gives "640x480 30.00 fps", while a
		/// rate of 0 or below gives "640x480".
		/// </summary>
		public override string ToString()
		{
			if (frameRate > 0)
			{
				return String.Format("{0:d}x{1:d} {2:f2} fps", frameWidth, frameHeight, frameRate);
			}
			else
			{
				return String.Format("{0:d}x{1:d}", frameWidth, frameHeight);
			}
		}

		#endregion
	}

	/// <summary>
	/// Each Camera is created by CameraMan.CameraCollection and owned by that CameraMan; all its
	/// calls go through the native handle held by the NObject base.
	/// </summary>
	public sealed class Camera : NObject
	{
		#region Constants

		/// <summary>
		/// Codes for the inherited GetParameter/SetParameter. The Min and Max codes are only read
		/// here, giving the bounds of gain and exposure.
		/// </summary>
		public const ushort ParameterMirrorHorizontal = 10200;
		public const ushort ParameterMirrorVertical = 10201;
		public const ushort ParameterAutomaticSettings = 10301;
		public const ushort ParameterGain = 10410;
		public const ushort ParameterGainMin = 10411;
		public const ushort ParameterGainMax = 10412;
		public const ushort ParameterExposure = 10420;
		public const ushort ParameterExposureMin = 10421;
		public const ushort ParameterExposureMax = 10422;
		public const ushort ParameterIpUserName = 10501;
		public const ushort ParameterIpPassword = 10502;
		public const ushort ParameterIpChannelId = 10503;
		public const ushort ParameterIpChannelName = 10504;
		public const ushort ParameterVideoFileName = 10601;

		#endregion

		#region Static fields

		/// <summary>
		/// Runs native CameraTypeOf when the type is initialized, so touching Camera at all needs
		/// the native library to load.
		/// </summary>
		public static readonly NNativeType NativeType = new NNativeType(CameraTypeOf());

		#endregion

		#region Imports

		[DllImport(NDeviceManager.DllName)]
		private static extern IntPtr CameraTypeOf();

		[DllImport(NDeviceManager.DllName, CharSet = CharSet.Unicode)]
		private static extern int CameraGetId(IntPtr hCamera, [Out] byte[] value);

		[DllImport(NDeviceManager.DllName)]
		private static extern int CameraGetVideoFormats(IntPtr hCamera, [Out] CameraVideoFormat[] videoFormats);

		[DllImport(NDeviceManager.DllName)]
		private static extern int CameraGetVideoFormat(IntPtr hCamera, out CameraVideoFormat videoFormat);

		[DllImport(NDeviceManager.DllName)]
		private static extern int CameraSetVideoFormat(IntPtr hCamera, [In] ref CameraVideoFormat videoFormat);

		[DllImport(NDeviceManager.DllName)]
		private static extern int CameraIsCapturing(IntPtr hCamera, out bool value);

		[DllImport(NDeviceManager.DllName)]
		private static extern int CameraStartCapturing(IntPtr hCamera);

		[DllImport(NDeviceManager.DllName)]
		private static extern int CameraStopCapturing(IntPtr hCamera);

		[DllImport(NDeviceManager.DllName)]
		private static extern int CameraGetCurrentFrame(IntPtr hCamera, out IntPtr hImage);

		#endregion

		#region Fields

		private ISynchronizeInvoke synInvoke;
		private string id;

		#endregion

		#region Constructors

		internal Camera(IntPtr handle, ISynchronizeInvoke synInvoke, CameraMan owner)
			: base(handle, NativeType, false)
		{
			base.Owner = owner;
			this.synInvoke = synInvoke;

			// The id is fetched once and cached, so Id and ToString never call native code again
			// and won't show a later change.
			this.id = NCore.GetNativeString(new NCore.GetNativeStringWithHandle(CameraGetId), this);
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#endregion

		#region Public properties - reflection

		public CameraMan Owner
		{
			get { return (CameraMan)base.Owner; }
		}

		public string Id
		{
			get { return id; }
		}

		public bool IsCapturing
		{
			// GC.KeepAlive holds this object until the native call returns, so the handle can't be
			// finalized mid-call; the other native wrappers below use the same pattern.
			get { bool value; NResult.Check(CameraIsCapturing(Handle, out value)); GC.KeepAlive(this); return value; }
		}

		public bool MirrorHorizontal
		{
			// GetParameter returns a boxed value, and unboxing needs the exact type, so each cast
			// (bool, uint, string) must match what the native side stores for that code.
			get { return (bool)GetParameter(ParameterMirrorHorizontal); }
			set { SetParameter(ParameterMirrorHorizontal, value); }
		}

		public bool MirrorVertical
		{
			get { return (bool)GetParameter(ParameterMirrorVertical); }
			set { SetParameter(ParameterMirrorVertical, value); }
		}

		public bool AutomaticSettings
		{
			get { return (bool)GetParameter(ParameterAutomaticSettings); }
			set { SetParameter(ParameterAutomaticSettings, value); }
		}

		public CameraVideoFormat VideoFormat
		{
			get { CameraVideoFormat videoFormat; NResult.Check(CameraGetVideoFormat(Handle, out videoFormat)); GC.KeepAlive(this); return videoFormat; }
			// The setter passes a copy of value by ref because the import declares [In] ref; the
			// caller's struct is not changed.
			set { NResult.Check(CameraSetVideoFormat(Handle, ref value)); GC.KeepAlive(this); }
		}

		public uint Gain
		{
			get { return (uint)GetParameter(ParameterGain); }
			set { SetParameter(ParameterGain, value); }
		}

		public uint GainMin
		{
			get { return (uint)GetParameter(ParameterGainMin); }
		}

		public uint GainMax
		{
			get { return (uint)GetParameter(ParameterGainMax); }
		}

		public uint Exposure
		{
			get { return (uint)GetParameter(ParameterExposure); }
			set { SetParameter(ParameterExposure, value); }
		}

		public uint ExposureMin
		{
			get { return (uint)GetParameter(ParameterExposureMin); }
		}

		public uint ExposureMax
		{
			get { return (uint)GetParameter(ParameterExposureMax); }
		}

		public string IpUserName
		{
			get { return (string)GetParameter(ParameterIpUserName); }
			set { SetParameter(ParameterIpUserName, value); }
		}

		public string IpPassword
		{
			get { return (string)GetParameter(ParameterIpPassword); }
			set { SetParameter(ParameterIpPassword, value); }
		}

		public string IpChannelName
		{
			get { return (string)GetParameter(ParameterIpChannelName); }
			set { SetParameter(ParameterIpChannelName, value); }
		}

		public string IpChannelId
		{
			get { return (string)GetParameter(ParameterIpChannelId); }
			set { SetParameter(ParameterIpChannelId, value); }
		}

		#endregion

		#region Public methods

		public override string ToString()
		{
			return id;
		}

		/// <summary>
		/// Uses two calls: with a null array the native call returns the count, and NResult.Check
		/// rejects a failure code; the second call fills an array of that size. For example, a
		/// count of 3 gives a three-element array.
		/// </summary>
		public CameraVideoFormat[] GetVideoFormats()
		{
			int count = CameraGetVideoFormats(Handle, null);
			NResult.Check(count);
			CameraVideoFormat[] videoFormats = new CameraVideoFormat[count];
			NResult.Check(CameraGetVideoFormats(Handle, videoFormats));
			GC.KeepAlive(this);
			return videoFormats;
		}

		public void StartCapturing()
		{
			NResult.Check(CameraStartCapturing(Handle));
			GC.KeepAlive(this);
		}

		public void StopCapturing()
		{
			NResult.Check(CameraStopCapturing(Handle));
			GC.KeepAlive(this);
		}

		/// <summary>
		/// If wrapping the returned handle in an NImage throws, the native image is freed before
		/// the exception is rethrown, so it does not leak.
		/// </summary>
		public NImage GetCurrentFrame()
		{
			IntPtr hImage;
			NResult.Check(CameraGetCurrentFrame(Handle, out hImage));
			GC.KeepAlive(this);
			try
			{
				return NImage.FromHandle(hImage);
			}
			catch
			{
				NObject.Free(hImage);
				throw;
			}
		}

		#endregion
	}

	/// <summary>
	/// Keeps the native camera subsystem initialized for as long as it lives, and owns the Camera
	/// objects its collection creates.
	/// </summary>
	public sealed class CameraMan : NObject
	{
		#region CameraCollection class

		public sealed class CameraCollection : NObjectStaticReadOnlyCollection<Camera>
		{
			#region Imports

			[DllImport(NDeviceManager.DllName)]
			private static extern int CameraManGetCameraCount(out int value);

			[DllImport(NDeviceManager.DllName)]
			private static extern int CameraManGetCamera(int index, out IntPtr value);

			[DllImport(NDeviceManager.DllName, CharSet = CharSet.Unicode)]
			private static extern int CameraManGetCameraById([In] byte[] id, out IntPtr value);

			#endregion

			/// <summary>
			/// Factory handed to the base collection: it casts the owner back to CameraMan so each
			/// new Camera shares that manager's synInvoke.
			/// </summary>
			private static Camera FromHandle(IntPtr handle, NObject owner)
			{
				CameraMan cameraMan = (CameraMan)owner;
				return new Camera(handle, cameraMan.synInvoke, cameraMan);
			}

			internal CameraCollection(CameraMan owner)
				: base(owner, CameraManGetCameraCount, CameraManGetCamera, FromHandle)
			{
			}

			/// <summary>
			/// Linear scan with ordinal string equality. If two cameras share an id, the first
			/// one's position is returned; -1 means none matched.
			/// </summary>
			public int IndexOf(string id)
			{
				int index = 0;
				foreach (Camera camera in this)
				{
					if (camera.Id == id)
					{
						return index;
					}
					index++;
				}
				return -1;
			}

			/// <summary>
			/// Returns null rather than throwing when no camera has the given id.
			/// </summary>
			public Camera this[string id]
			{
				get
				{
					foreach (Camera camera in this)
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

		#endregion

		#region Static fields

		/// <summary>
		/// Registry of live managers. It is also the lock that serializes native initialize and
		/// uninitialize across instances.
		/// </summary>
		internal static List<CameraMan> cameraMans = new List<CameraMan>();

		#endregion

		#region Imports

		[DllImport(NDeviceManager.DllName)]
		private static extern int CameraManInitialize();

		[DllImport(NDeviceManager.DllName)]
		private static extern void CameraManUninitialize();

		#endregion

		#region Fields

		private bool initialized = false;

		private ISynchronizeInvoke synInvoke;

		private CameraCollection cameras;

		#endregion

		#region Constructors

		/// <summary>
		/// If CameraManInitialize fails, NResult.Check throws before initialized is set or the
		/// instance is registered.
		/// </summary>
		public CameraMan(ISynchronizeInvoke synInvoke)
			: base(IntPtr.Zero, NNativeType.Empty, false)
		{
			lock (cameraMans)
			{
				NResult.Check(CameraManInitialize());
				initialized = true;
				this.synInvoke = synInvoke;
				cameras = new CameraCollection(this);
				cameraMans.Add(this);
			}
		}

		/// <summary>
		/// An explicit Dispose releases the collection, unregisters and uninitializes under the
		/// lock. The finalizer path touches no managed objects and uninitializes only if
		/// construction got past the native initialize.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				lock (cameraMans)
				{
					ReleaseCollection(cameras);
					cameraMans.Remove(this);
					CameraManUninitialize();
				}
			}
			else
			{
				if (initialized)
				{
					CameraManUninitialize();
				}
			}
			cameras = null;
		}

		#endregion

		#region Public properties


		public CameraCollection Cameras
		{
			get
			{
				// Check runs before every access, and the same collection instance is returned
				// each time.
				Check();
				return cameras;
			}
		}

		#endregion
	}
}
