using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Collections.ObjectModel;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Contains <see cref="NETemplate"/> information.
	/// </summary>
	[SecurityPermission(SecurityAction.InheritanceDemand, UnmanagedCode = true)]
	[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
	public class NETemplateInfo : NInfo
	{
		#region Implementation

		#region Linked functions

		[DllImport("NTemplates")]
		private static extern void NETemplateInfoDispose([MarshalAs(UnmanagedType.LPStruct)]InfoData info);

		#endregion

		#region Private fields

		private InfoData data;

		private RecordInfoCollection recordInfos;

		#endregion

		#region Internal constructors

		protected internal NETemplateInfo(InfoData data, bool ownsData)
			: base(ownsData)
		{
			this.data = data;
			recordInfos = new RecordInfoCollection(this);
		}

		#endregion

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
			NETemplateInfoDispose(data);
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

		private sealed class RecordInfo : NERecordInfo
		{
			internal NETemplateInfo owner;

			private static InfoData Create(ref IntPtr data)
			{
				NERecordInfo.InfoData inf = new NERecordInfo.InfoData();
                Marshal.PtrToStructure(data, inf);
				data = new IntPtr(data.ToInt64() + Marshal.SizeOf(typeof(NERecordInfo.InfoData)));
				return inf;
			}

			public RecordInfo(ref IntPtr data, NETemplateInfo owner)
				: base(Create(ref data), false)
			{
				this.owner = owner;
			}

			protected override bool IsOwned
			{
				get
				{
					return owner != null;
				}
			}
		}

		[Serializable]
		public sealed class RecordInfoCollection : ReadOnlyCollection<NERecordInfo>
		{
			internal RecordInfoCollection(NETemplateInfo owner)
				: base(new List<NERecordInfo>())
			{
				int count = owner.data.RecordCount;
				IntPtr pInfos = owner.data.RecordInfos;
				for (int i = 0; i != count; i++)
				{
					Items.Add(new RecordInfo(ref pInfos, owner));
				}
			}

			internal void Dispose()
			{
				int count = Items.Count;
				for (int i = 0; i != count; i++)
				{
					RecordInfo recordInfo = (RecordInfo)Items[i];
					recordInfo.owner = null;
					recordInfo.Dispose();
				}
			}
		}

		#region Public properties

		/// <include file='Neurotec.Biometrics.IComponentInfo/MajorVersion.xml' path='Documentation/doc[@for="MajorVersion"]/*' />
		public byte MajorVersion
		{
			get { return Data.MajorVersion; }
		}

		/// <include file='Neurotec.Biometrics.IComponentInfo/MinorVersion.xml' path='Documentation/doc[@for="MinorVersion"]/*' />
		public byte MinorVersion
		{
			get { return Data.MinorVersion; }
		}

		/// <include file='NETemplateInfo/Size.xml' path='Documentation/doc[@for="Size"]/*' />
		public uint Size
		{
			get { return Data.Size; }
		}

		/// <include file='Neurotec.Biometrics.NETemplateInfo/HeaderSize.xml' path='Documentation/doc[@for="HeaderSize"]/*' />
		public byte HeaderSize
		{
			get { return Data.HeaderSize; }
		}

		public NETemplateInfo.RecordInfoCollection RecordInfos
		{
			get
			{
				Check();
				return recordInfos;
			}
		}

		#endregion
	}
}
