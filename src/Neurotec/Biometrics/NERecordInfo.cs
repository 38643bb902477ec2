using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Contains <see cref="NERecord"/> information.
	/// </summary>
	[SecurityPermission(SecurityAction.InheritanceDemand, UnmanagedCode = true)]
	[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true)]
	public class NERecordInfo : NInfo
	{
		#region Implementation

		#region Linked functions

		[DllImport("NTemplates")]
		private static extern void NERecordInfoDispose([MarshalAs(UnmanagedType.LPStruct)]InfoData info);

		#endregion

		#region Private fields

		private InfoData data;

		#endregion

		#region Internal constructors

		protected internal NERecordInfo(InfoData data, bool ownsData)
			: base(ownsData)
		{
			this.data = data;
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
			NERecordInfoDispose(data);
		}

		protected override void ResetData()
		{
			data = null;
		}

		#endregion

		[StructLayout(LayoutKind.Sequential)]
		protected internal sealed class InfoData
		{
			internal byte MajorVersion;
			internal byte MinorVersion;
			internal ushort Size;
			internal byte HeaderSize;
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

		/// <include file='NERecordInfo/Size.xml' path='Documentation/doc[@for="Size"]/*' />
		public ushort Size
		{
			get { return Data.Size; }
		}

		/// <include file='Neurotec.Biometrics.NERecordInfo/HeaderSize.xml' path='Documentation/doc[@for="HeaderSize"]/*' />
		public byte HeaderSize
		{
			get { return Data.HeaderSize; }
		}

		#endregion
	}
}
