using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics
{
	public class NFRecordInfo : NInfo
	{
		#region Imports

		[DllImport("NTemplates")]
		private static extern void NFRecordInfoDispose([MarshalAs(UnmanagedType.LPStruct)] InfoData info);

		#endregion

		#region Private fields

		private InfoData data;

		#endregion

		#region Internal constructors

		protected internal NFRecordInfo(InfoData data, bool ownsData)
			:base(ownsData)
		{
			this.data = data;
		}

		#endregion

		#region Protected properties
		
		protected NFRecordInfo.InfoData Data { get { Check(); return data; } }

		#endregion

		#region Protected methods

		#region Abstract methods

		protected override void DisposeData()
		{
			NFRecordInfoDispose(data);
		}

		protected override void ResetData()
		{
			data = null;
		}

		#endregion

		#endregion

		#region Public properties
		[CLSCompliant(false)]
		public byte MajorVersion { get { return Data.MajorVersion; } }
		[CLSCompliant(false)]
		public byte MinorVersion { get { return Data.MinorVersion; } }
		[CLSCompliant(false)]
		public uint Size { [SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", MessageId = "sizeof(System.UInt32)-4", Justification = "Overflow checked.")] get { return Data.Size; } }
		[CLSCompliant(false)]
		public ushort HeaderSize { [SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", MessageId = "sizeof(System.UInt16)-2", Justification = "Overflow checked.")] get { return Data.HeaderSize; } }

		#endregion

		[StructLayout(LayoutKind.Sequential)]
		protected internal sealed class InfoData
		{
			[CLSCompliant(false)]
			internal byte MajorVersion;
			[CLSCompliant(false)]
			internal byte MinorVersion;
			[CLSCompliant(false)]
			internal uint Size;
			[CLSCompliant(false)]
			internal ushort HeaderSize;
		}
	}
}
