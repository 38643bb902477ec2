/*
 * Wraps a native match-details block. The constructor copies the block's score and four
 * sub-pointers into a sequential MatchDetailsData through UpdateData. It then builds a child
 * wrapper for each non-zero pointer: fingers, faces, irises and palms. Children never own their
 * pointer, and they report IsOwned while their owner link is set. Dispose unlinks and disposes
 * them before base disposal. The static Deserialize overloads produce an owning instance, and
 * Serialize exports the block to a buffer or stream.
 */
using System;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics
{
	public class NMMatchDetails : NInfoObject
	{
		#region Nested types

		/// <summary>
		/// Finger details borrowed from the parent's native block; palm details reuse this type
		/// too.
		/// </summary>
		private sealed class NMFingersMatchDetails : NfsmMatchDetails
		{
			/// <summary>
			/// Set while attached to the parent; the parent's Dispose clears it first, so IsOwned
			/// reads false when the child is disposed.
			/// </summary>
			internal NMMatchDetails owner;

			public NMFingersMatchDetails(IntPtr pData, NMMatchDetails owner)
				: base(pData, false)
			{
				this.owner = owner;
			}

			#region NInfoObject

			protected override bool IsOwned
			{
				get
				{
					return owner != null;
				}
			}

			#endregion
		}

		/// <summary>
		/// Face counterpart of the finger wrapper, with the same owner rule.
		/// </summary>
		private sealed class NMFacesMatchDetails : NlsmMatchDetails
		{
			internal NMMatchDetails owner;

			public NMFacesMatchDetails(IntPtr pData, NMMatchDetails owner)
				: base(pData, false)
			{
				this.owner = owner;
			}

			#region NInfoObject

			protected override bool IsOwned
			{
				get
				{
					return owner != null;
				}
			}

			#endregion
		}

		/// <summary>
		/// Iris counterpart of the finger wrapper, with the same owner rule.
		/// </summary>
		private sealed class NMIrisesMatchDetails : NesmMatchDetails
		{
			internal NMMatchDetails owner;

			public NMIrisesMatchDetails(IntPtr pData, NMMatchDetails owner)
				: base(pData, false)
			{
				this.owner = owner;
			}

			#region NInfoObject

			protected override bool IsOwned
			{
				get
				{
					return owner != null;
				}
			}

			#endregion
		}

		/// <summary>
		/// Sequential layout maps fields in declaration order onto the native struct, so reordering
		/// or inserting fields would misread the score and pointers.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		protected sealed class MatchDetailsData
		{
			internal int Score = 0;
			internal IntPtr FingersMatchDetails = IntPtr.Zero;
			internal IntPtr FacesMatchDetails = IntPtr.Zero;
			internal IntPtr IrisesMatchDetails = IntPtr.Zero;
			internal IntPtr PalmsMatchDetails = IntPtr.Zero;

			public MatchDetailsData()
			{
			}
		}

		#endregion

		private NMFingersMatchDetails fingersMatchDetails = null;
		private NMFacesMatchDetails facesMatchDetails = null;
		private NMIrisesMatchDetails irisesMatchDetails = null;
		/// <summary>
		/// Palms use the finger wrapper type, matching the PalmsMatchDetails property type.
		/// </summary>
		private NMFingersMatchDetails palmsMatchDetails = null;
		private MatchDetailsData data = new MatchDetailsData();

		#region Constructor

		protected internal NMMatchDetails(IntPtr pData, bool ownsData)
			: base(pData, ownsData)
		{
			// Must run before the children are built, because their pointers are read from data;
			// at this point every child is still null, so only data is refreshed.
			Update();
			fingersMatchDetails = data.FingersMatchDetails == IntPtr.Zero ? null : new NMFingersMatchDetails(data.FingersMatchDetails, this);
			facesMatchDetails = data.FacesMatchDetails == IntPtr.Zero ? null : new NMFacesMatchDetails(data.FacesMatchDetails, this);
			irisesMatchDetails = data.IrisesMatchDetails == IntPtr.Zero ? null : new NMIrisesMatchDetails(data.IrisesMatchDetails, this);
			// A zero pointer leaves the field null, and the matching property then returns null.
			palmsMatchDetails = data.PalmsMatchDetails == IntPtr.Zero ? null : new NMFingersMatchDetails(data.PalmsMatchDetails, this);
		}

		/// <summary>
		/// Refreshes this object's copy first, then each child that exists.
		/// </summary>
		internal void Update()
		{
			UpdateData(data);
			if (fingersMatchDetails != null)
			{
				fingersMatchDetails.Update();
			}

			if (facesMatchDetails != null)
			{
				facesMatchDetails.Update();
			}

			if (irisesMatchDetails != null)
			{
				irisesMatchDetails.Update();
			}

			if (palmsMatchDetails != null)
			{
				palmsMatchDetails.Update();
			}
		}

		#endregion

		#region Private methods

		internal IntPtr PData
		{
			get { return base.PData; }
		}

		#endregion

		#region Public static methods

		[DllImport("NMatchers")]
		private static extern int NMMatchDetailsDeserialize(IntPtr buffer, UIntPtr bufferLength, out IntPtr pMatchDetails);
		[DllImport("NMatchers")]
		private static extern int NMMatchDetailsDeserializeFromStream(IntPtr hStream, out IntPtr pMatchDetails);

		public static NMMatchDetails Deserialize(IntPtr buffer, int bufferLength)
		{
			// Checked here because the uint cast below would wrap a negative length, e.g. -1
			// becomes 4294967295.
			if (bufferLength < 0)
			{
				throw new ArgumentOutOfRangeException("bufferLength", "bufferLength is less than zero");
			}
			IntPtr pData;
			NResult.Check(NMMatchDetailsDeserialize(buffer, new UIntPtr((uint)bufferLength), out pData));
			// Constructed with ownsData true, so disposal frees the block through FreeData.
			return new NMMatchDetails(pData, true);
		}

		public static NMMatchDetails Deserialize(byte[] buffer)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			// Pinning stops the GC from moving the array while native code reads it; the finally
			// block unpins it even if deserialization throws.
			GCHandle pinnedBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return Deserialize(pinnedBuffer.AddrOfPinnedObject(), buffer.Length);
			}
			finally
			{
				pinnedBuffer.Free();
			}
		}

		public static NMMatchDetails Deserialize(System.IO.Stream stream)
		{
			// The NStream adapter is disposed when the block exits, after the native read has
			// returned.
			using (NStream nStream = NStream.FromStream(stream, false))
			{
				IntPtr pData;
				NResult.Check(NMMatchDetailsDeserializeFromStream(nStream.Handle, out pData));
				return new NMMatchDetails(pData, true);
			}
		}

		#endregion

		#region Protected methods

		[DllImport("NMatchers")]
		private static extern void NMMatchDetailsFree(IntPtr pMatchDetails);

		protected override void FreeData(IntPtr pData)
		{
			NMMatchDetailsFree(pData);
		}

		protected override void ResetData()
		{
			// Drops the cached copy; the Data accessor runs Check before handing it out.
			data = null;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Each child is unlinked before being disposed, so it sees itself as unowned
				// during its own disposal.
				if (fingersMatchDetails != null)
				{
					fingersMatchDetails.owner = null;
					fingersMatchDetails.Dispose();
				}

				if (facesMatchDetails != null)
				{
					facesMatchDetails.owner = null;
					facesMatchDetails.Dispose();
				}

				if (irisesMatchDetails != null)
				{
					irisesMatchDetails.owner = null;
					irisesMatchDetails.Dispose();
				}

				if (palmsMatchDetails != null)
				{
					palmsMatchDetails.owner = null;
					palmsMatchDetails.Dispose();
				}
			}

			// Cleared even when disposing is false, so the properties never return children from a
			// disposed parent.
			fingersMatchDetails = null;
			facesMatchDetails = null;
			irisesMatchDetails = null;
			palmsMatchDetails = null;

			// Base disposal runs last, after every child has been released.
			base.Dispose(disposing);
		}

		protected MatchDetailsData Data
		{
			get
			{
				Check();
				return data;
			}
		}

		#endregion

		#region Public methods
		[DllImport("NMatchers")]
		private static extern int NMMatchDetailsSerialize(IntPtr pMatchDetails, out IntPtr buffer, out UIntPtr bufferLength);

		public NBuffer Serialize()
		{
			IntPtr buffer;
			UIntPtr bufferLength;
			NResult.Check(NMMatchDetailsSerialize(PData, out buffer, out bufferLength));
			// Keeps this object from being finalized, which could free PData, until the native
			// call has returned.
			GC.KeepAlive(this);
			return NBuffer.Wrap(buffer, bufferLength);
		}

		[DllImport("NMatchers")]
		private static extern int NMMatchDetailsSerializeToStream(IntPtr pMatchDetails, IntPtr hStream);

        public void Serialize(System.IO.Stream stream)
		{
			using (NStream nStream = NStream.FromStream(stream, false))
			{
				NResult.Check(NMMatchDetailsSerializeToStream(PData, nStream.Handle));
				GC.KeepAlive(this);
			}
		}
		#endregion

		#region Public properties

		/// <summary>
		/// Reads the copy captured by the last Update, not live native memory.
		/// </summary>
		public int Score
		{
			get { return Data.Score; }
		}
		public NfsmMatchDetails FingersMatchDetails
		{
			get
			{
				Check();
				return fingersMatchDetails;
			}
		}

		public NlsmMatchDetails FacesMatchDetails
		{
			get
			{
				Check();
				return facesMatchDetails;
			}
		}

		public NesmMatchDetails IrisesMatchDetails
		{
			get
			{
				Check();
				return irisesMatchDetails;
			}
		}

		/// <summary>
		/// Null when the native palms pointer was zero.
		/// </summary>
		public NfsmMatchDetails PalmsMatchDetails
		{
			get
			{
				Check();
				return palmsMatchDetails;
			}
		}

		#endregion
	}
}
