// Stands in for the Neurotec SDK core (NCore.dll's managed side): the base of every SDK object,
// holding a native handle of the stand-in engine (stubs/NeurotecEngine) and freeing it.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Neurotec
{
	public class NObject : IDisposable
	{
		[DllImport("NCore")]
		private static extern void NObjectFree(IntPtr hObject);

		public static readonly NNativeType NativeType = new NNativeType(IntPtr.Zero);

		private IntPtr handle;
		private bool ownsHandle;
		private bool disposed;
		private NNativeType nativeType;

		protected NObject(IntPtr handle, NNativeType requiredType, bool claimHandle)
		{
			this.handle = handle;
			this.nativeType = requiredType;
			this.ownsHandle = claimHandle;
		}

		~NObject()
		{
			Dispose(false);
		}

		public IntPtr Handle
		{
			get { Check(); return handle; }
		}

		protected NObject Owner { get; set; }

		public static void Free(IntPtr handle)
		{
			if (handle != IntPtr.Zero) NObjectFree(handle);
		}

		protected void ClaimHandle()
		{
			ownsHandle = true;
		}

		protected void Check()
		{
			if (disposed) throw new ObjectDisposedException(GetType().Name);
		}

		protected object GetParameter(ushort parameterId)
		{
			return GetParameter(0, parameterId);
		}

		protected object GetParameter(ushort partId, ushort parameterId)
		{
			return nativeType.GetParameter(this, partId, parameterId);
		}

		protected void SetParameter(ushort parameterId, object value)
		{
			SetParameter(0, parameterId, value);
		}

		protected void SetParameter(ushort partId, ushort parameterId, object value)
		{
			nativeType.SetParameter(this, partId, parameterId, value);
		}

		protected void EmbedObject(NObject obj)
		{
			obj.Owner = this;
		}

		protected void ReleaseObject(NObject obj)
		{
			if (obj != null) obj.Dispose();
		}

		protected void ReleaseCollection<T>(IEnumerable<T> collection) where T : NObject
		{
			if (collection == null) return;
			foreach (T item in new List<T>(collection)) item.Dispose();
		}

		protected void ReleaseCollection<T>(NObjectCollection<T> collection) where T : NObject
		{
			if (collection != null) ReleaseCollection(collection.Wrappers);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposed) return;
			if (ownsHandle) Free(handle);
			handle = IntPtr.Zero;
			disposed = true;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	public sealed class NNativeType
	{
		[DllImport("NCore")]
		private static extern int NObjectIsInstanceOf(IntPtr hObject, IntPtr hType, out bool value);

		public static readonly NNativeType Empty = new NNativeType(IntPtr.Zero);

		private readonly IntPtr handle;

		public NNativeType(IntPtr handle)
		{
			this.handle = handle;
		}

		public bool IsInstanceOfType(IntPtr hObject)
		{
			bool value;
			NResult.Check(NObjectIsInstanceOf(hObject, handle, out value));
			return value;
		}

		public object GetParameter(NObject obj, uint partId, ushort parameterId)
		{
			throw new NotSupportedException("The stand-in engine has no parameter " + parameterId);
		}

		public void SetParameter(NObject obj, uint partId, ushort parameterId, object value)
		{
			throw new NotSupportedException("The stand-in engine has no parameter " + parameterId);
		}
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct NResult
	{
		private int value;

		public static void Check(int result)
		{
			if (result < 0) throw new Exception("Neurotec engine error " + result);
		}

		public static void Check(NResult result)
		{
			Check(result.value);
		}
	}

	public static class NCore
	{
		[DllImport("NCore")]
		private static extern void NFree(IntPtr p);

		public delegate int GetNativeStringWithHandle(IntPtr handle, byte[] value);

		public static void Free(IntPtr p)
		{
			if (p != IntPtr.Zero) NFree(p);
		}

		public static byte[] GetNativeStringBytes(string value)
		{
			return value == null ? null : System.Text.Encoding.UTF8.GetBytes(value + "\0");
		}

		public static string GetNativeString(GetNativeStringWithHandle getString, NObject obj)
		{
			int length = getString(obj.Handle, null);
			NResult.Check(length);
			byte[] value = new byte[length];
			NResult.Check(getString(obj.Handle, value));
			GC.KeepAlive(obj);
			return System.Text.Encoding.UTF8.GetString(value).TrimEnd('\0');
		}

		public static string GetStringFromNative(IntPtr value)
		{
			if (value == IntPtr.Zero) return null;
			int length = 0;
			while (Marshal.ReadByte(value, length) != 0) length++;
			return System.Text.Encoding.UTF8.GetString(PtrToArray(value, length));
		}

		public static byte[] PtrToArray(IntPtr buffer, int length)
		{
			byte[] array = new byte[length];
			Marshal.Copy(buffer, array, 0, length);
			return array;
		}

		public static Array PtrToStructureArray(IntPtr ptr, uint count, Type type)
		{
			Array array = Array.CreateInstance(type, count);
			for (int i = 0; i < count; i++)
			{
				array.SetValue(Marshal.PtrToStructure(new IntPtr(ptr.ToInt64() + i * Marshal.SizeOf(type)), type), i);
			}
			return array;
		}
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct NIndexPair
	{
		public int Index1;
		public int Index2;
	}

	public delegate int NLibraryGetInfo(IntPtr pValue);

	public sealed class NLibraryInfo
	{
		private readonly byte[] data;

		private NLibraryInfo(byte[] data)
		{
			this.data = data;
		}

		public static NLibraryInfo Retrieve(NLibraryGetInfo getInfo)
		{
			IntPtr p = Marshal.AllocHGlobal(1024);
			try
			{
				NResult.Check(getInfo(p));
				return new NLibraryInfo(NCore.PtrToArray(p, 1024));
			}
			finally
			{
				Marshal.FreeHGlobal(p);
			}
		}
	}
}
