using System;
using System.IO;
using System.Collections;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Neurotec;

#pragma warning disable 0618

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Structure that holds face match details object for matching score calculation between two given face templates.
	/// </summary>
	public sealed class NlsmFaceMatchDetails : MarshalByRefObject
	{
		NlsmMatchDetails owner;
		FaceMatchDetailsData data = new FaceMatchDetailsData();
		IntPtr pData;

		[StructLayout(LayoutKind.Sequential)]
		sealed class FaceMatchDetailsData
		{
			internal double Score;
			internal int MatchedIndex;
		}

		internal NlsmFaceMatchDetails(ref IntPtr pData, NlsmMatchDetails owner)
		{
			this.owner = owner;
			this.pData = pData;
			Update();
			pData = pData + Marshal.SizeOf(typeof(FaceMatchDetailsData));
		}

		internal void Dispose()
		{
			data = null;
		}

		internal void Update()
		{		   
			Marshal.PtrToStructure(pData, data);
		}

		/// <summary>
		/// Gets the value specifying how closely the face in the matched template matches 
		/// the face in the verified template.
		/// The higher the number, the more closely they match. A score of zero means that the two faces did not match.
		/// </summary>
		/// <value>Matching score for the two faces.</value>
		public double Score { get { owner.CheckInternal(); return data.Score; } }

		/// <summary>
		/// Gets the integer value specifying index of face in the template that matched.  
		/// </summary>
		/// <value>Index of face in template that matched.</value>
		public int MatchedIndex { get { owner.CheckInternal(); return data.MatchedIndex; } }
	}

	/// <summary>
	/// Structure that holds match details object for matching score calculation between two given
	/// face templates.
	/// </summary>
	public class NlsmMatchDetails : NInfoObject
	{
		[DllImport(NMatchers.DllName)]
		private static extern int NlsmMatchDetailsDeserialize(
			IntPtr buffer, [In] UIntPtr bufferLength, 
			[Out] out IntPtr pMatchDetails);

		/// <summary>
		/// Creates new NlsmMatchDetails object from serialized data in the buffer.
		/// </summary>
		/// <param name="buffer">A pointer to a buffer that contains serialized data.</param>
		/// <param name="bufferLength">The size of the buffer that <b>buffer</b> points to, in bytes.</param>
		/// <exception cref="ArgumentOutOfRangeException">bufferLength is negative.</exception>
		public static NlsmMatchDetails Deserialize(IntPtr buffer, int bufferLength)
		{
			if (bufferLength < 0) throw new ArgumentOutOfRangeException("bufferLength", "bufferLength is less than zero");

			IntPtr pMatchDetails;
			NResult.Check(NlsmMatchDetailsDeserialize(buffer, new UIntPtr((uint)bufferLength), out pMatchDetails));
			return new NlsmMatchDetails(pMatchDetails, true);
		}

		/// <summary>
		/// Creates new NlsmMatchDetails object from serialized data in the buffer.
		/// </summary>
		/// <param name="buffer">A byte array that contains serialized data.</param>
		/// <exception cref="ArgumentNullException">buffer is null.</exception>
		public static NlsmMatchDetails Deserialize(byte[] buffer)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");

			GCHandle gchBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return Deserialize(gchBuffer.AddrOfPinnedObject(), buffer.Length);
			}
			finally
			{
				gchBuffer.Free();
			}
		}

		[DllImport(NMatchers.DllName)]
		private static extern int NlsmMatchDetailsDeserializeFromStream(
			IntPtr hStream, 
			[Out] out IntPtr pMatchDetails);

		/// <summary>
		/// Creates new NlsmMatchDetails object from serialized data in a stream.
		/// </summary>
		/// <param name="stream">Stream that contains serialized data.</param>
		/// <exception cref="ArgumentNullException">stream is null.</exception>
		public static NlsmMatchDetails Deserialize(Stream stream)
		{
			using (NStream nStream = NStream.FromStream(stream, false))
			{
				IntPtr pMatchDetails;
				NResult.Check(NlsmMatchDetailsDeserializeFromStream(nStream.Handle, out pMatchDetails));
				return new NlsmMatchDetails(pMatchDetails, true);
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		protected sealed class MatchDetailsData
 		{
			internal double Score;
			internal int MatchedIndex;
			internal int FaceCount;
			internal IntPtr Faces = IntPtr.Zero;
		}

		MatchDetailsData data = new MatchDetailsData();
		NlsmFaceMatchDetailsCollection faces;

		/// <summary>
		/// Initializes a new instance of the <see cref="NlsmMatchDetails"/> class. 
		/// </summary>
		protected internal NlsmMatchDetails(IntPtr pData, bool ownsData)
			: base(pData, ownsData)
		{
			Update();
			faces = new NlsmFaceMatchDetailsCollection(this);
		}

		internal void CheckInternal() 
		{ 
			Check(); 
		}

		internal void Update()
		{
			UpdateData(data);
			if (this.faces != null) faces.Update();
		}

		internal IntPtr PData { get { return base.PData; } }

		[DllImport(NMatchers.DllName)]
		private static extern void NlsmMatchDetailsFree(IntPtr pMatchDetails);

		protected override void FreeData(IntPtr pData)
		{
			NlsmMatchDetailsFree(pData);
		}

		protected override void ResetData()
		{
			data = null;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				faces.Dispose();
			}
			faces = null;
			base.Dispose(disposing);
		}

		protected MatchDetailsData Data { get { Check(); return data; } }

		[DllImport(NMatchers.DllName)]
		private static extern int NlsmMatchDetailsSerialize(IntPtr pMatchDetails, 
			[Out] out IntPtr buffer, [Out] out UIntPtr bufferLength);

		/// <summary>
		/// Serializes match details object into buffer.
		/// </summary>
		/// <remarks>
		/// This method allocates buffer to store serialized data.
		/// </remarks>
		/// <returns>Buffer that contains serialized data.</returns>
		/// <exception cref="ObjectDisposedException">NlsmMatchDetails object is used after disposal.</exception>
		public NBuffer Serialize()
		{
			IntPtr buffer;
			UIntPtr bufferLength;
			NResult.Check(NlsmMatchDetailsSerialize(PData, out buffer, out bufferLength));
			GC.KeepAlive(this);
			return NBuffer.Wrap(buffer, bufferLength);
		}

		[DllImport(NMatchers.DllName)]
		private static extern int NlsmMatchDetailsSerializeToStream(IntPtr pMatchDetails, IntPtr hStream);

		/// <summary>
		/// Serializes match details object into a stream.
		/// </summary>
		/// <param name="stream">Stream where to store serialized data to.</param>
		/// <exception cref="ArgumentNullException">stream is null.</exception>
		/// <exception cref="ObjectDisposedException">NlsmMatchDetails object is used after disposal.</exception>
		public void Serialize(Stream stream)
		{
			using (NStream nStream = NStream.FromStream(stream, false))
			{
				NResult.Check(NlsmMatchDetailsSerializeToStream(PData, nStream.Handle));
				GC.KeepAlive(this);
			}
		}


		/// <summary>
		/// Gets the value specifying how closely the matched template matches 
		/// the verified template.
		/// The higher the number, the more closely they match. A score of zero means that the templates did not match.
		/// </summary>
		/// <value>Matching score for the two templates.</value>
		public double Score { get { return Data.Score; } }

		/// <summary>
		/// Gets the integer value specifying index of face in the template that matched.  
		/// </summary>
		/// <value>Index of face in template that matched.</value>
		public int MatchedIndex { get { return Data.MatchedIndex; } }


		/// <summary>
		/// Gets NlsmFaceMatchDetails array.
		/// </summary>
		/// <value>NlsmFaceMatchDetailsCollection.</value>
		/// <exception cref="ObjectDisposedException">NlsmMatchDetails object is used after disposal.</exception>
		public NlsmFaceMatchDetailsCollection Faces { get { Check(); return faces; } }


		/// <summary>
		/// Collection of match details for different faces pairs
		/// </summary>
		[Serializable]
		public sealed class NlsmFaceMatchDetailsCollection : IList
		{
			NlsmMatchDetails owner;
			NlsmFaceMatchDetails[] items;

			#region Constructors

			internal NlsmFaceMatchDetailsCollection(NlsmMatchDetails owner)
			{
				this.owner = owner;
				int faceCount = owner.data.FaceCount;
				items = new NlsmFaceMatchDetails[faceCount];
				IntPtr pTmp = owner.data.Faces;
				for (int i = 0; i != faceCount; i++)
				{
					items[i] = new NlsmFaceMatchDetails(ref pTmp, owner);
				}
			}
			#endregion

			internal void Dispose()
			{
				int count = items.Length;
				for (int i = 0; i != count; i++)
				{
					items[i].Dispose();
				}
				items = null;
			}

			#region Methods

			internal void Update()
			{
				int count = items.Length;
				for (int i = 0; i != count; i++)
				{
					items[i].Update();
				}
			}

			#endregion

			#region IList Members

			/// <summary>
			/// Determines whether the System.Collections.IList contains a specific value.
			/// </summary>
			/// <param name="value">The NlsmFaceMatchDetails object to locate in the NlsmFaceMatchDetails.</param>
			/// <returns>
			/// <c>true</c> if NlsmFaceMatchDetails is found in the NlsmFaceMatchDetails; otherwise, <c>false</c>.
			/// </returns>
			public bool Contains(NlsmFaceMatchDetails value)
			{
				return (IndexOf(value) != -1);
			}

			/// <summary>
			/// Determines the index of a specific item in the System.Collections.IList.
			/// </summary>
			/// <param name="value">The NlsmFaceMatchDetails object to locate in the System.Collections.IList.</param>
			/// <returns>
			/// The index of NlsmFaceMatchDetails if
			/// found in the NlsmFaceMatchDetails; otherwise, -1.
			/// </returns>
			public int IndexOf(NlsmFaceMatchDetails value)
			{
				owner.Check();
				int count = items.Length;
				for (int i = 0; i != count; i++)
				{
					if (items[i] == value)
					{
						return i;
					}
				}
				return -1;
			}

			/// <summary>
			/// Gets the <see cref="Neurotec.Biometrics.NlsmFaceMatchDetails"/> at the specified index.
			/// </summary>
			public NlsmFaceMatchDetails this[int index]
			{
				get
				{
					owner.Check();
					return items[index];
				}
			}
			#endregion

			#region IList Members

			bool IList.IsReadOnly
			{
				get
				{
					owner.Check();
					return true;
				}
			}

			object IList.this[int index]
			{
				get
				{
					return this[index];
				}
				set
				{
					owner.Check();
					throw new NotSupportedException();
				}
			}

			void IList.RemoveAt(int index)
			{
				owner.Check();
				throw new NotSupportedException();
			}

			void IList.Insert(int index, object value)
			{
				owner.Check();
				throw new NotSupportedException();
			}

			void IList.Remove(object value)
			{
				owner.Check();
				throw new NotSupportedException();
			}

			bool IList.Contains(object value)
			{
				owner.Check();
				return Contains((NlsmFaceMatchDetails)value);
			}

			void IList.Clear()
			{
				owner.Check();
				throw new NotSupportedException();
			}

			int IList.IndexOf(object value)
			{
				return IndexOf((NlsmFaceMatchDetails)value);
			}

			int IList.Add(object value)
			{
				owner.Check();
				throw new NotSupportedException();
			}

			bool IList.IsFixedSize
			{
				get
				{
					owner.Check();
					return true;
				}
			}
			#endregion

			#region ICollection Members

			bool ICollection.IsSynchronized
			{
				get
				{
					owner.Check();
					return false;
				}
			}

			/// <summary>
			/// Gets the number of elements actually contained in the NlsmFaceMatchDetails.
			/// </summary>
			public int Count
			{
				get
				{
					owner.Check();
					return items.Length;
				}
			}

			void ICollection.CopyTo(Array array, int index)
			{
				owner.Check();
				items.CopyTo(array, index);
			}

			object ICollection.SyncRoot
			{
				get
				{
					owner.Check();
					return items;
				}
			}
			#endregion

			#region IEnumerable Members

			/// <summary>
			/// Returns an enumerator that iterates through a collection.
			/// </summary>
			/// <returns>
			/// An <see cref="T:System.Collections.IEnumerator"></see>  that can be used to iterate through the collection.
			/// </returns>
			public System.Collections.IEnumerator GetEnumerator()
			{
				owner.Check();
				return items.GetEnumerator();
			}

			#endregion
		}
	}
}
