using System.Runtime.InteropServices;

namespace Neurotec.Biometrics
{
	public class NLRecordInfo : NInfo
	{
		private InfoData data;

		[StructLayout(LayoutKind.Sequential)]
		protected internal sealed class InfoData
		{
			internal byte MajorVersion;
			internal byte MinorVersion;
			internal ushort Size;
			internal byte HeaderSize;
		}

		[DllImport("NTemplates")]
		private static extern void NLRecordInfoDispose([MarshalAs(UnmanagedType.LPStruct)] InfoData info);

		protected internal NLRecordInfo(InfoData data, bool ownsData)
			: base(ownsData)
		{
			this.data = data;
		}

		protected InfoData Data { get { Check(); return data; } }

		protected override void DisposeData()
		{
			NLRecordInfoDispose(data);
		}

		protected override void ResetData()
		{
			data = null;
		}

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
		public ushort Size { get { return Data.Size; } }

		/// <summary>
		/// Gets the size of header.
		/// </summary>
		public byte HeaderSize { get { return Data.HeaderSize; } }
	}
}
