/*
 * Fingerprint match details are created from a pointer and length, a byte array or a stream, and
 * each native pointer is wrapped with ownsData true. The constructor runs Update to take the first
 * snapshot. NFMatcher.IdentifyNext calls Update again after the native side rewrites the block,
 * and FreeData releases the block through the base class.
 */
using System;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics
{
	public partial class NfmMatchDetails : NInfoObject
	{
		#region Public methods

		[DllImport("NMatchers")]
		private static extern NResult NfmMatchDetailsDeserialize([In] IntPtr buffer, [In] UIntPtr bufferLength, out IntPtr pMatchDetails);

		public static NfmMatchDetails Deserialize(IntPtr buffer, int bufferLength)
		{
			// A negative length is rejected before the cast to uint.
			if (bufferLength < 0) throw new ArgumentOutOfRangeException("bufferLength", "bufferLength is less than zero");
			IntPtr pMatchDetails;
			NResult.Check(NfmMatchDetailsDeserialize(buffer, new UIntPtr((uint)bufferLength), out pMatchDetails));
			return new NfmMatchDetails(pMatchDetails, true);
		}

		public static NfmMatchDetails Deserialize(byte[] buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");

			// The buffer stays pinned until the native call has returned.
			GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return Deserialize(bufferHandle.AddrOfPinnedObject(), buffer.Length);
			}
			finally
			{
				bufferHandle.Free();
			}
		}

		[DllImport("NMatchers")]
		private static extern NResult NfmMatchDetailsDeserializeFromStream([In] IntPtr hStream, out IntPtr pMatchDetails);
		
		public static NfmMatchDetails Deserialize(System.IO.Stream stream)
		{
			// The NStream wrapper is disposed after the native read.
			using (NStream nStream = NStream.FromStream(stream, false))
			{
				IntPtr hMatchDetails;
				NResult.Check(NfmMatchDetailsDeserializeFromStream(nStream.Handle, out hMatchDetails));
				return new NfmMatchDetails(hMatchDetails, true);
			}
		}
		#endregion

		#region Protected and internal constructors

		/// <summary>
		/// ownsData decides whether the base class frees pData. Every factory method here passes
		/// true.
		/// </summary>
		protected internal NfmMatchDetails(IntPtr pData, bool ownsData) : base(pData, ownsData)
		{
			Update();
		}

		#endregion

		#region Protected and internal methods
		
		internal void Update()
		{
			// This copies the native block into data, replacing the previous snapshot's values.
			UpdateData(data);
		}
		#endregion

		#region Protected Properties

		/// <summary>
		/// Exposes the pointer so NFMatcher can pass it to native code.
		/// </summary>
		internal IntPtr PData
		{
			get { return base.PData; }
		}

		protected override void FreeData(IntPtr pData)
		{
			// The native block is released with the matching native free function.
			NfmMatchDetailsFree(pData);
		}

		protected override void ResetData()
		{
			data = null;
		}
		#endregion
	}
}
