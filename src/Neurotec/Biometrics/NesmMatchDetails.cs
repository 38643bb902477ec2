/*
 * Creates iris match details from a pointer and length, a byte array or a stream. Each path passes
 * the new native pointer to the constructor with ownsData true. The constructor runs Update before
 * building the iris collection, and later Update calls refresh both. Dispose releases the
 * collection before the base class frees the native block.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace Neurotec.Biometrics
{
	public partial class NesmMatchDetails
	{
		#region Public methods

		[DllImport("NMatchers")]
		private static extern NResult NesmMatchDetailsDeserialize([In] IntPtr buffer, [In] UIntPtr bufferLength, out IntPtr pMatchDetails);

		/// <summary>
		/// A negative length is rejected before the cast to uint.
		/// </summary>
		public static NesmMatchDetails Deserialize(IntPtr buffer, int bufferLength)
		{
			if (bufferLength < 0) throw new ArgumentOutOfRangeException("bufferLength", "bufferLength is less than zero");
			IntPtr pMatchDetails;
			NResult.Check(NesmMatchDetailsDeserialize(buffer, new UIntPtr((uint)bufferLength), out pMatchDetails));
			return new NesmMatchDetails(pMatchDetails, true);
		}

		public static NesmMatchDetails Deserialize(byte[] buffer)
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
		private static extern NResult NesmMatchDetailsDeserializeFromStream([In] IntPtr hStream, out IntPtr pMatchDetails);
		
		public static NesmMatchDetails Deserialize(Stream stream)
		{
			// The NStream wrapper is disposed once the native read has finished.
			using (NStream nStream = NStream.FromStream(stream, false))
			{
				IntPtr hMatchDetails;
				NResult.Check(NesmMatchDetailsDeserializeFromStream(nStream.Handle, out hMatchDetails));
				return new NesmMatchDetails(hMatchDetails, true);
			}
		}
		#endregion

		#region Protected and internal constructors

		protected internal NesmMatchDetails(IntPtr pData, bool ownsData) : base(pData, ownsData)
		{
			// irises is still null here, so this first Update fills only data. The null check in
			// Update depends on this order.
			Update();
			irises = new NesmIrisMatchDetailsCollection(this);
		}

		#endregion

		#region Protected and internal methods

		/// <summary>
		/// Lets code in the assembly run the protected Check.
		/// </summary>
		internal void CheckInternal()
		{
			Check();
		}

		internal void Update()
		{
			UpdateData(data);
			// The collection is refreshed together with the score data.
			if (irises != null) irises.Update();
		}
		#endregion

		#region Protected Properties

		/// <summary>
		/// Exposes the base pointer to the rest of the assembly.
		/// </summary>
		internal IntPtr PData
		{
			get { return base.PData; }
		}

		protected override void FreeData(IntPtr pData)
		{
			// The base class calls this to release the native block with the matching native free
			// function.
			NesmMatchDetailsFree(pData);
		}

		protected override void ResetData()
		{
			data = null;
		}

		protected override void Dispose(bool disposing)
		{
			// The collection is disposed only on the disposing path, but the field is cleared on
			// both paths.
			if (disposing) irises.Dispose();
			irises = null;
			base.Dispose(disposing);
		}

		#endregion
	}
}
