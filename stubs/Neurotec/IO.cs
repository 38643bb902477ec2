// Stands in for the Neurotec SDK core's IO types: buffers handed out by the native libraries
// and streams passed to them.
using System;
using System.IO;

namespace Neurotec
{
	public sealed class NBuffer
	{
		private readonly byte[] data;

		internal NBuffer(byte[] data)
		{
			this.data = data;
		}

		public static NBuffer Wrap(IntPtr buffer, UIntPtr bufferLength)
		{
			try
			{
				return new NBuffer(NCore.PtrToArray(buffer, (int)bufferLength.ToUInt32()));
			}
			finally
			{
				NCore.Free(buffer);
			}
		}
	}

	public sealed class NStream : NObject
	{
		private NStream()
			: base(IntPtr.Zero, NNativeType.Empty, false)
		{
		}

		public static NStream FromStream(Stream stream, bool ownsStream)
		{
			throw new NotSupportedException("The stand-in engine reads and writes no native streams");
		}

		public void Close()
		{
			Dispose();
		}
	}

	public sealed class NMemoryStream : MemoryStream
	{
		public NBuffer DetachBuffer()
		{
			return new NBuffer(ToArray());
		}
	}
}
