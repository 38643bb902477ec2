/*
 * Fingerprint or palm match details are kept as a sequential-layout snapshot filled by UpdateData.
 * Each property reads through Data, which calls Check first. Rotation turns the raw byte angle
 * into radians, and MatedMinutiae copies index pairs from a native pointer. Serialize returns the
 * native details as an NBuffer or writes them to a Stream.
 */
using System;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics
{
	public partial class NfmMatchDetails
	{
		#region Private Fields

		/// <summary>
		/// Update fills this, and ResetData sets it to null.
		/// </summary>
		private MatchDetailsData data = new MatchDetailsData();

		[DllImport("NMatchers")]
		private static extern void NfmMatchDetailsFree(IntPtr pMatchDetails);

		#endregion

		#region Protected types

		/// <summary>
		/// The fields are laid out sequentially in declaration order. Adding, removing or
		/// reordering them changes the layout that UpdateData fills.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		protected sealed class MatchDetailsData
		{
			internal bool IsPalm;
			internal int Score;
			internal int CenterX;
			internal int CenterY;
			internal byte Rotation;
			internal int TranslationX;
			internal int TranslationY;
			internal int MatedMinutiaCount;
			/// <summary>
			/// Points to native memory that holds MatedMinutiaCount index pairs.
			/// </summary>
			internal IntPtr MatedMinutiae = IntPtr.Zero;
		}

		#endregion

		#region Protected Properties

		protected MatchDetailsData Data
		{
			get { Check(); return data; }
		}

		#endregion

		#region Public methods

		[DllImport("NMatchers")]
		private static extern NResult NfmMatchDetailsSerialize(IntPtr pMatchDetails, out IntPtr buffer, out UIntPtr bufferLength);

		/// <summary>
		/// The native buffer and its length are wrapped in an NBuffer as returned.
		/// </summary>
		public NBuffer Serialize()
		{
			IntPtr buffer;
			UIntPtr bufferLength;
			NResult.Check(NfmMatchDetailsSerialize(PData, out buffer, out bufferLength));
			GC.KeepAlive(this);
			return NBuffer.Wrap(buffer, bufferLength);
		}

		[DllImport("NMatchers")]
		private static extern NResult NfmMatchDetailsSerializeToStream(IntPtr pMatchDetails, IntPtr hStream);

		public void Serialize(System.IO.Stream stream)
		{
			// The NStream wrapper is disposed once the native write has finished.
			using (NStream nStream = NStream.FromStream(stream, false))
			{
				NResult.Check(NfmMatchDetailsSerializeToStream(PData, nStream.Handle));
				GC.KeepAlive(this);
			}
		}
		#endregion

		#region Public properties
		
		public bool IsPalm
		{
			get { return Data.IsPalm; }
		}

		public int Score
		{
			get { return Data.Score; }
		}

		public int CenterX
		{
			get { return Data.CenterX; }
		}

		public int CenterY
		{
			get { return Data.CenterY; }
		}
		
		/// <summary>
		/// This property is retained for compatibility; it returns the unmodified <see cref="NfmMatchDetails.Rotation">Rotation</see> value of the pair of 
		/// templates being matched. 
		/// </summary>
		public byte RawRotation
		{
			get { return Data.Rotation; }
		}

		/// <summary>
		/// This property returns the rotation value of the pair of templates being matched, converted to radians.
		/// </summary>
		public double Rotation
		{
			// The raw byte spans a full turn in 256 steps, so each step is π/128. For example, 64
			// gives π/2 and 128 gives π.
			get { return Data.Rotation * Math.PI / 128; }
		}

		public int TranslationX
		{
			get { return Data.TranslationX; }
		}

		public int TranslationY
		{
			get { return Data.TranslationY; }
		}

		public NIndexPair[] MatedMinutiae
		{
			get
			{
				// A count of -1 makes the property return null. Any other count, including 0, goes
				// to the copy call.
				if (Data.MatedMinutiaCount != -1)
				{
					// The count is cast to uint, and that many NIndexPair elements are read from
					// MatedMinutiae.
					return (NIndexPair[])NCore.PtrToStructureArray(Data.MatedMinutiae, (uint)Data.MatedMinutiaCount, typeof(NIndexPair));
				}

				return null;
			}
		}
		#endregion
	}
}
