using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics
{
	public class NLTemplateInfo : NInfo
	{
		#region Private fields

		private InfoData data;
		private RecordInfoCollection recordInfos;

		#endregion

		#region Native methods

		[DllImport("NTemplates")]
		private static extern void NLTemplateInfoDispose([MarshalAs(UnmanagedType.LPStruct)] NLTemplateInfo.InfoData info);

		#endregion

        #region Structs

		[StructLayout(LayoutKind.Sequential)]
		protected internal sealed class InfoData
		{
			internal byte MajorVersion;
			internal byte MinorVersion;
			internal uint Size;
			internal byte HeaderSize;
			internal int RecordCount;
			internal IntPtr RecordInfos = IntPtr.Zero;

			public InfoData()
			{
			}
		}

		#endregion

		#region Common

        private sealed class RecordInfo : NLRecordInfo
		{
			internal NLTemplateInfo owner;

			private static NLRecordInfo.InfoData Create(ref IntPtr data)
			{
				NLRecordInfo.InfoData infoData = new NLRecordInfo.InfoData();
				Marshal.PtrToStructure(data, infoData);
				data = new IntPtr(data.ToInt64() + Marshal.SizeOf(typeof(NLRecordInfo.InfoData)));
				return infoData;
			}

			public RecordInfo(ref IntPtr data, NLTemplateInfo owner)
				: base(Create(ref data), false)
			{
				this.owner = owner;
			}

			protected override bool IsOwned
			{
				get { return owner != null; }
			}
		}

        [Serializable]
		public sealed class RecordInfoCollection : ReadOnlyCollection<NLRecordInfo>
		{

			internal RecordInfoCollection(NLTemplateInfo owner)
				: base(new List<NLRecordInfo>())
			{
				int count = owner.data.RecordCount;
				IntPtr ptr = owner.data.RecordInfos;
				for (int i = 0; i != count; i++)
				{
					base.Items.Add(new RecordInfo(ref ptr, owner));
				}
			}

			internal void Dispose()
			{
				for (int i = 0, count = base.Items.Count; i != count; i++)
				{
					RecordInfo ri = (RecordInfo)base.Items[i];
					ri.owner = null;
					ri.Dispose();
				}
			}
		}

		#endregion

		#region Protected constructors

		protected internal NLTemplateInfo(InfoData data, bool ownsData)
			: base(ownsData)
		{
			this.data = data;
			recordInfos = new RecordInfoCollection(this);
		}

		#endregion

		#region Protected properties

		protected InfoData Data
		{
			get
			{
				Check();
				return data;
			}
		}

		#endregion

		#region Protected methods

		protected override void DisposeData()
		{
			NLTemplateInfoDispose(data);
		}
		
		protected override void ResetData()
		{
			data = null;
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				recordInfos.Dispose();
			}
			recordInfos = null;
			base.Dispose(disposing);
		}

		#endregion

		#region Public properties

        public Byte MajorVersion
		{
			get { return Data.MajorVersion; }
		}

        public Byte MinorVersion
		{
			get { return Data.MinorVersion; }
		}
		
		public UInt32 Size
		{
			get { return Data.Size; }
		}
		
		public Byte HeaderSize
		{
			get { return Data.HeaderSize; }
		}

        public NLTemplateInfo.RecordInfoCollection RecordInfos
        {
			get { Check(); return recordInfos; }
        }

		#endregion
    }
}
