/*
 * Iris match details are exposed as a managed snapshot, data, along with a collection of per-iris
 * details. Data and Irises call Check before returning anything. Both Serialize overloads hand the
 * native pointer to native code, one returning an NBuffer and one writing into a Stream.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace Neurotec.Biometrics
{
	public partial class NesmMatchDetails
	{
		#region Private Fields

		/// <summary>
		/// Update in NesmMatchDetails.cs fills this, and ResetData sets it to null.
		/// </summary>
		private MatchDetailsData data = new MatchDetailsData();
		/// <summary>
		/// This is null until the constructor builds it after the first Update. Dispose sets it
		/// back to null.
		/// </summary>
		private NesmIrisMatchDetailsCollection irises;

		[DllImport("NMatchers")]
		private static extern void NesmMatchDetailsFree(IntPtr pMatchDetails);

		#endregion

		#region Protected Properties

		protected MatchDetailsData Data
		{
			get { Check(); return data; }
		}

		#endregion

		#region Public methods

		[DllImport("NMatchers")]
		private static extern NResult NesmMatchDetailsSerialize(IntPtr pMatchDetails, out IntPtr buffer, out UIntPtr bufferLength);

		/// <summary>
		/// The native buffer and its length are wrapped in an NBuffer as returned.
		/// </summary>
		public NBuffer Serialize()
		{
			IntPtr buffer;
			UIntPtr bufferLength;
			NResult.Check(NesmMatchDetailsSerialize(PData, out buffer, out bufferLength));
			GC.KeepAlive(this);
			return NBuffer.Wrap(buffer, bufferLength);
		}

		[DllImport("NMatchers")]
		private static extern NResult NesmMatchDetailsSerializeToStream(IntPtr pMatchDetails, IntPtr hStream);

		public void Serialize(Stream stream)
		{
			// The NStream wrapper is disposed after the native write.
			using (NStream nStream = NStream.FromStream(stream, false))
			{
				NResult.Check(NesmMatchDetailsSerializeToStream(PData, nStream.Handle));
				GC.KeepAlive(this);
			}
		}
		#endregion

		#region Public properties

		/// <summary>
		/// This reads through Data, so Check runs first.
		/// </summary>
		public int Score
		{
			get { return Data.Score; }
		}

		public NesmIrisMatchDetailsCollection Irises
		{
			get { Check(); return irises; }
		}
		#endregion
	}
}
