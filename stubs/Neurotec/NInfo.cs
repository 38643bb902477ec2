// Stands in for the Neurotec SDK core (NCore.dll's managed side): the bases of the info classes
// that hold a structure the native libraries filled (NInfo: managed copy, NInfoObject: native block).
using System;
using System.Runtime.InteropServices;

namespace Neurotec
{
	public abstract class NInfo : IDisposable
	{
		private bool ownsData;
		private bool disposed;

		protected NInfo(bool ownsData)
		{
			this.ownsData = ownsData;
		}

		~NInfo()
		{
			Dispose(false);
		}

		protected virtual bool IsOwned
		{
			get { return false; }
		}

		protected void Check()
		{
			if (disposed) throw new ObjectDisposedException(GetType().Name);
		}

		protected abstract void DisposeData();

		protected abstract void ResetData();

		protected virtual void Dispose(bool disposing)
		{
			if (disposed || (!disposing && IsOwned)) return;
			if (ownsData) DisposeData();
			ResetData();
			disposed = true;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	public abstract class NInfoObject : IDisposable
	{
		private IntPtr pData;
		private bool ownsData;

		protected NInfoObject(IntPtr pData, bool ownsData)
		{
			this.pData = pData;
			this.ownsData = ownsData;
		}

		~NInfoObject()
		{
			Dispose(false);
		}

		protected IntPtr PData
		{
			get { Check(); return pData; }
		}

		protected virtual bool IsOwned
		{
			get { return false; }
		}

		protected void Check()
		{
			if (pData == IntPtr.Zero) throw new ObjectDisposedException(GetType().Name);
		}

		protected void UpdateData(object data)
		{
			Marshal.PtrToStructure(PData, data);
		}

		protected abstract void FreeData(IntPtr pData);

		protected abstract void ResetData();

		protected virtual void Dispose(bool disposing)
		{
			if (pData == IntPtr.Zero || (!disposing && IsOwned)) return;
			if (ownsData) FreeData(pData);
			pData = IntPtr.Zero;
			ResetData();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
