using System.Collections.Generic;
using System.Runtime.InteropServices;
using System;
using System.Collections.ObjectModel;

namespace Neurotec.Biometrics
{
	public class NFTemplateInfo : NInfo
	{
		private InfoData data;
		private RecordInfoCollection recordInfos;

		[StructLayout(LayoutKind.Sequential)]
		protected internal sealed class InfoData
		{
			internal byte MajorVersion;
			internal byte MinorVersion;
			internal uint Size;
			internal byte HeaderSize;
			internal int RecordCount;
			internal IntPtr RecordInfos = IntPtr.Zero;
		}

		[DllImport("NTemplates")]
		private static extern void NFTemplateInfoDispose([MarshalAs(UnmanagedType.LPStruct)] InfoData info);

		protected internal NFTemplateInfo(InfoData data, bool ownsData)
			: base(ownsData)
		{
			this.data = data;
			this.recordInfos = new RecordInfoCollection(this);
		}

		protected InfoData Data { get { Check(); return data; } }

		protected override void DisposeData()
		{
			NFTemplateInfoDispose(data);
		}

		protected override void ResetData()
		{
			data = null;
		}

		private sealed class RecordInfo : NFRecordInfo
		{
			internal NFTemplateInfo owner;

			private static NFRecordInfo.InfoData Create(ref IntPtr data)
			{
				NFRecordInfo.InfoData info = new NFRecordInfo.InfoData();
				Marshal.PtrToStructure(data, info);
				data = new IntPtr(data.ToInt64() + Marshal.SizeOf(typeof(NFRecordInfo.InfoData)));
				return info;
			}

			public RecordInfo(ref IntPtr data, NFTemplateInfo owner)
				: base(Create(ref data), false)
			{
				this.owner = owner;
			}

			protected override bool IsOwned { get { return owner != null; } }
		}

		[Serializable]
		public sealed class RecordInfoCollection : ReadOnlyCollection<NFRecordInfo>
		{
			internal RecordInfoCollection(NFTemplateInfo owner)
				: base(new List<NFRecordInfo>())
			{
				int count = owner.data.RecordCount;
				IntPtr ptr = owner.data.RecordInfos;
				for (int i = 0; i != count; i++)
				{
					Items.Add(new RecordInfo(ref ptr, owner));
				}
			}

			internal void Dispose()
			{
				int count = Items.Count;
				for (int i = 0; i != count; i++)
				{
					RecordInfo item = (RecordInfo)Items[i];
					item.owner = null;
					item.Dispose();
				}
			}
		}

		#region NInfo protected implementation

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.recordInfos.Dispose();
			}
			this.recordInfos = null;
			base.Dispose(disposing);
		}

		#endregion

		/// <summary>
		/// Gets the major version value.
		/// </summary>
		public byte MajorVersion { get { return Data.MajorVersion; } }

		/// <summary>
		/// Gets the minor version value.
		/// </summary>
		public byte MinorVersion { get { return Data.MinorVersion; } }

		/// <summary>
		/// Gets the size of this instance.
		/// </summary>
		public uint Size { get { return Data.Size; } }

		/// <summary>
		/// Gets the size of header.
		/// </summary>
		public byte HeaderSize { get { return Data.HeaderSize; } }

		/// <summary>
		/// Gets the record infos.
		/// </summary>
		public RecordInfoCollection RecordInfos
		{
			get { Check(); return recordInfos; }
		}
	}
}
