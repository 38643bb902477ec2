using System;
using System.Runtime.InteropServices;
using Neurotec;
using Neurotec.Biometrics;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Object that allows to read package information data.
	/// </summary>
    public class NTemplateInfo : NInfo
    {
		[StructLayout(LayoutKind.Sequential)]
		protected internal sealed class InfoData
		{
			internal byte MajorVersion = 0;
			internal byte MinorVersion = 0;
			internal uint Size = 0;
			internal byte HeaderSize = 0;
			internal IntPtr FingersInfo = IntPtr.Zero;
			internal IntPtr FacesInfo = IntPtr.Zero;
			internal IntPtr IrisesInfo = IntPtr.Zero;
			internal IntPtr PalmsInfo = IntPtr.Zero;
		};

		[DllImport("NTemplates", CallingConvention = CallingConvention.StdCall)]
		private static extern void NTemplateInfoDispose([MarshalAs(UnmanagedType.LPStruct)] InfoData info);

		protected internal NTemplateInfo(InfoData data, bool ownsData)
			: base(ownsData)
		{
			this.data = data;
			this.fingersInfo = (data.FingersInfo == IntPtr.Zero) ? null : new FingerPalmsTemplateInfo(data.FingersInfo, this);
			this.facesInfo = (data.FacesInfo == IntPtr.Zero) ? null : new FacesTemplateInfo(data.FacesInfo, this);
			this.irisesInfo = (data.IrisesInfo == IntPtr.Zero) ? null : new IrisesTemplateInfo(data.IrisesInfo, this);
			this.palmsInfo = (data.PalmsInfo == IntPtr.Zero) ? null : new FingerPalmsTemplateInfo(data.PalmsInfo, this);
		}

        InfoData data;
        FingerPalmsTemplateInfo fingersInfo;
        FacesTemplateInfo facesInfo;
        IrisesTemplateInfo irisesInfo;
        FingerPalmsTemplateInfo palmsInfo;

        #region private class FingerPalmsTemplateInfo
        private sealed class FingerPalmsTemplateInfo : NFTemplateInfo
        {
            internal NTemplateInfo owner;

            static NFTemplateInfo.InfoData Create(IntPtr data)
            {
                NFTemplateInfo.InfoData info = new NFTemplateInfo.InfoData();
                Marshal.PtrToStructure(data, info);
                return info;
            }

            public FingerPalmsTemplateInfo(IntPtr data, NTemplateInfo owner)
                : base(Create(data), false)
            {
                this.owner = owner;
            }

            protected override bool IsOwned
            {
                get { return owner != null; }
            }
        }
        #endregion

        #region private class FacesTemplateInfo
        private sealed class FacesTemplateInfo : NLTemplateInfo
        {
            internal NTemplateInfo owner;

            static NLTemplateInfo.InfoData Create(IntPtr data)
            {
                NLTemplateInfo.InfoData info = new NLTemplateInfo.InfoData();
                Marshal.PtrToStructure(data, info);
                return info;
            }

            public FacesTemplateInfo(IntPtr data, NTemplateInfo owner)
                : base(Create(data), false)
            {
                this.owner = owner;
            }

            protected override bool IsOwned
            {
                get { return owner != null; }
            }
        }
        #endregion

        #region private class IrisesTemplateInfo
        private sealed class IrisesTemplateInfo : NETemplateInfo
        {
            internal NTemplateInfo owner;

            static NETemplateInfo.InfoData Create(IntPtr data)
            {
                NETemplateInfo.InfoData info = new NETemplateInfo.InfoData();
                Marshal.PtrToStructure(data, info);
                return info;
            }

            public IrisesTemplateInfo(IntPtr data, NTemplateInfo owner)
                : base(Create(data), false)
            {
                this.owner = owner;
            }

            protected override bool IsOwned
            {
                get { return owner != null; }
            }
        }
        #endregion

        protected InfoData Data { get { Check(); return data; } }

        protected override void DisposeData()
        {
            NTemplateInfoDispose(data);
        }

        protected override void ResetData()
        {
            data = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (fingersInfo != null) { fingersInfo.owner = null; fingersInfo.Dispose(); }
                if (facesInfo != null) { facesInfo.owner = null; facesInfo.Dispose(); }
                if (irisesInfo != null) { irisesInfo.owner = null; irisesInfo.Dispose(); }
                if (palmsInfo != null) { palmsInfo.owner = null; palmsInfo.Dispose(); }
            }
            fingersInfo = null;
            facesInfo = null;
            irisesInfo = null;
            palmsInfo = null;
            base.Dispose(disposing);
        }

		#region public properties

		public byte MajorVersion { get { return Data.MajorVersion; } }

		public byte MinorVersion { get { return Data.MinorVersion; } }

		public uint Size { get { return Data.Size; } }

		public byte HeaderSize { get { return Data.HeaderSize; } }

		public NFTemplateInfo FingersInfo { get { Check(); return fingersInfo; } }

		public NLTemplateInfo FacesInfo { get { Check(); return facesInfo; } }

		public NETemplateInfo IrisesInfo { get { Check(); return irisesInfo; } }

		public NFTemplateInfo PalmsInfo { get { Check(); return palmsInfo; } }

		#endregion
    }
}
