using System;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Fingerprint minutia class.
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct NFMinutia
	{
		private ushort x;
		private ushort y;
		private NFMinutiaType type;
		private byte angle;
		private byte quality;
		private byte curvature;
		private byte g;

		#region Public constructors

		/// <summary>
		/// Constructs NFMinutia object from minutia information.
		/// </summary>
		/// <param name="x">The X position of the minutia.</param>
		/// <param name="y">The Y position of the minutia.</param>
		/// <param name="type">The type of the minutia.</param>
		/// <param name="angle">The angle of the minutia.</param>
		[CLSCompliant(false)]
		public NFMinutia(ushort x, ushort y, NFMinutiaType type, byte angle)
			:this(x, y, type, angle, 0, 255, 255)
		{
		}

		/// <summary>
		/// Constructs NFMinutia object from minutia information.
		/// </summary>
		/// <param name="x">The X position of the minutia.</param>
		/// <param name="y">The Y position of the minutia.</param>
		/// <param name="type">The type of the minutia.</param>
		/// <param name="angle">The angle of the minutia. May be between 0 and 360 degree inclusive either -1. In case of unspecified angle it is set automatically based on context.</param>
		public NFMinutia(ushort x, ushort y, NFMinutiaType type, double angle)
			:this(x, y, type, angle, 0, 255, 255)
		{
		}

		/// <summary>
		/// Constructs NFMinutia object from minutia information.
		/// </summary>
		/// <param name="x">The X position of the minutia.</param>
		/// <param name="y">The Y position of the minutia.</param>
		/// <param name="type">The type of the minutia.</param>
		/// <param name="angle">The angle of the minutia.</param>
		/// <param name="quality">The quality of the minutia.</param>
		/// <param name="curvature">The curvature of the minutia.</param>
		/// <param name="g">The G value of the minutia.</param>
		[CLSCompliant(false)]
		public NFMinutia(ushort x, ushort y, NFMinutiaType type, byte angle, byte quality, byte curvature, byte g)
		{
			this.x = x;
			this.y = y;
			this.type = type;
			this.angle = angle;
			this.quality = quality;
			this.curvature = curvature;
			this.g = g;
		}

		/// <summary>
		/// Constructs NFMinutia object from minutia information.
		/// </summary>
		/// <param name="x">The X position of the minutia.</param>
		/// <param name="y">The Y position of the minutia.</param>
		/// <param name="type">The type of the minutia.</param>
		/// <param name="angle">The angle of the minutia. May be between 0 and 360 degree inclusive either -1. In case of unspecified angle it is set automatically based on context.</param>
		/// <param name="quality">The quality of the minutia.</param>
		/// <param name="curvature">The curvature of the minutia.</param>
		/// <param name="g">The G value of the minutia.</param>
		public NFMinutia(ushort x, ushort y, NFMinutiaType type, double angle, byte quality, byte curvature, byte g)
			:this(x, y, type, NFRecord.AngleFromDouble(angle), quality, curvature, g)
		{
		}

		#endregion

		/// <summary>
		/// Returns string representation of the object.
		/// </summary>
		/// <returns>Returns string representation of the object.</returns>
		public override string ToString()
		{
			string s = "{{X={0}, Y={1}, Type={2}, Angle={3}, Quality={4}, Curvature={5}, G={6}}}";

			return string.Format(s, x, y, type, NFRecord.AngleToString(angle), quality > 100 ? quality.ToString() : quality.ToString() + '%', curvature, g);
		}

		#region Public properties

		/// <summary>
		/// The X position of the minutia.
		/// </summary>
		public ushort X { get { return x; } set { x = value; } }

		/// <summary>
		/// The Y position of the minutia.
		/// </summary>
		public ushort Y { get { return y; } set { y = value; } }

		/// <summary>
		/// The type of the minutia.
		/// </summary>
		public NFMinutiaType Type { get { return type; } set { type = value; } }

		/// <summary>
		/// The angle of the minutia in compressed integer format.
		/// </summary>
		[CLSCompliant(false)]
		public byte RawAngle { get { return angle; } set { angle = value; } }

		/// <summary>
		/// The angle of the minutia. May be between 0 and 360 degree inclusive either -1. In case of unspecified angle it is set automatically based on context.
		/// </summary>
		public double Angle { get { return NFRecord.AngleToDouble(angle); } set { angle = NFRecord.AngleFromDouble(value); } }

		/// <summary>
		/// The quality of the minutia.
		/// </summary>
		public byte Quality { get { return quality; } set { quality = value; } }

		/// <summary>
		/// The curvature of the minutia.
		/// </summary>
		public byte Curvature { get { return curvature; } set { curvature = value; } }

		/// <summary>
		/// The G-value of the minutia.
		/// </summary>
		public byte G { get { return g; } set { g = value; } }

		#endregion	
	}

	/// <summary>
	/// Neighboring minutiae struct.
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct NFMinutiaNeighbor
	{
		/// <summary>
		/// Empty minutiae neighbor.
		/// </summary>
		public static readonly NFMinutiaNeighbor Empty = new NFMinutiaNeighbor(-1, 255);

		private int index;
		private byte ridgeCount;

		/// <summary>
		/// Constructs a new instance of <see cref="NFMinutiaNeighbor"/> structure from the specified data.
		/// </summary>
		/// <param name="index">Minutia index in record.</param>
		/// <param name="ridgeCount">Ridge count to the minutia.</param>
		public NFMinutiaNeighbor(int index, byte ridgeCount)
		{
			this.index = index;
			this.ridgeCount = ridgeCount;
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{{Index={0}, RidgeCount={1}}}", index, ridgeCount);
		}

		#region Public properties

		/// <summary>
		/// Minutia index in record.
		/// </summary>
		public int Index { get { return index; } set { index = value; } }

		/// <summary>
		/// Ridge count to the minutia.
		/// </summary>
		[CLSCompliant(false)]
		public byte RidgeCount { get { return ridgeCount; } set { ridgeCount = value; } }

		#endregion
	}

	/// <summary>
	/// Fingerprint core class.
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct NFCore
	{
		private ushort x;
		private ushort y;
		private int angle;

		#region Public constructors

		/// <summary>
		/// Constructs NFCore object from core information.
		/// </summary>
		/// <param name="x">The X position of the core.</param>
		/// <param name="y">The Y position of the core.</param>
		[CLSCompliant(false)]
		public NFCore(ushort x, ushort y)
			:this(x, y, -1)
		{
		}

		/// <summary>
		/// Constructs NFCore object from core information.
		/// </summary>
		/// <param name="x">The X position of the core.</param>
		/// <param name="y">The Y position of the core.</param>
		/// <param name="angle">The angle of the core.</param>
		[CLSCompliant(false)]
		public NFCore(ushort x, ushort y, int angle)
		{
			this.x = x;
			this.y = y;
			this.angle = angle;
		}

		/// <summary>
		/// Constructs NFCore object from core information.
		/// </summary>
		/// <param name="x">The X position of the core.</param>
		/// <param name="y">The Y position of the core.</param>
		/// <param name="angle">The angle of the core.</param>
		[CLSCompliant(false)]
		public NFCore(ushort x, ushort y, double angle)
			:this(x, y, NFRecord.AngleFromDoubleN(angle))
		{
		}

		#endregion

		/// <summary>
		/// Returns string representation of the object.
		/// </summary>
		/// <returns>Returns string representation of the object.</returns>
		public override string ToString()
		{
			return string.Format("{{X={0}, Y={1}, Angle={2}}}", x, y, NFRecord.AngleToString(angle));
		}

		#region Public properties

		/// <summary>
		/// The X position of the core.
		/// </summary>
		public ushort X { get { return x; } set { x = value; } }

		/// <summary>
		/// The Y position of the core.
		/// </summary>
		public ushort Y { get { return y; } set { y = value; } }

		/// <summary>
		/// The angle of the core.
		/// </summary>
		[CLSCompliant(false)]
		public int RawAngle { get { return angle; } set { angle = value; } }

		/// <summary>
		/// The angle of the core as a floating point value.
		/// </summary>
		public double Angle { get { return NFRecord.AngleToDoubleN(angle); } set { angle = NFRecord.AngleFromDoubleN(value); } }

		#endregion
	}

	/// <summary>
	/// Fingerprint delta class.
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct NFDelta
	{
		private ushort x;
		private ushort y;
		private int angle1;
		private int angle2;
		private int angle3;

		#region Public constructors

		/// <summary>
		/// Constructs NFDelta object from delta information. All angles set to -1.
		/// </summary>
		/// <param name="x">The X position of the delta.</param>
		/// <param name="y">The Y position of the delta.</param>
		[CLSCompliant(false)]
		public NFDelta(ushort x, ushort y)
			:this(x, y, -1, -1, -1)
		{
		}

		/// <summary>
		/// Constructs NFDelta object from delta information.
		/// </summary>
		/// <param name="x">The X position of the delta.</param>
		/// <param name="y">The Y position of the delta.</param>
		/// <param name="angle1">The first angle.</param>
		/// <param name="angle2">The second angle.</param>
		/// <param name="angle3">The third angle.</param>
		[CLSCompliant(false)]
		public NFDelta(ushort x, ushort y, int angle1, int angle2, int angle3)
		{
			this.x = x;
			this.y = y;
			this.angle1 = angle1;
			this.angle2 = angle2;
			this.angle3 = angle3;
		}

		/// <summary>
		/// Constructs NFDelta object from delta information.
		/// </summary>
		/// <param name="x">The X position of the delta.</param>
		/// <param name="y">The Y position of the delta.</param>
		/// <param name="angle1">The first angle.</param>
		/// <param name="angle2">The second angle.</param>
		/// <param name="angle3">The third angle.</param>
		public NFDelta(ushort x, ushort y, double angle1, double angle2, double angle3)
			:this(x, y, NFRecord.AngleFromDoubleN(angle1), NFRecord.AngleFromDoubleN(angle2), NFRecord.AngleFromDoubleN(angle3))
		{
		}

		#endregion

		/// <summary>
		/// Returns string representation of the object.
		/// </summary>
		/// <returns>Returns string representation of the object.</returns>
		public override string ToString()
		{
			string s = "{{X={0}, Y={1}, Angle1={2}, Angle2={3}, Angle3={4}}}";

			return string.Format(s, x, y, NFRecord.AngleToString(angle1), NFRecord.AngleToString(angle2), NFRecord.AngleToString(angle3));
		}

		#region Public properties

		/// <summary>
		/// The X position of the delta.
		/// </summary>
		public ushort X { get { return x; } set { x = value; } }

		/// <summary>
		/// The Y position of the delta.
		/// </summary>
		public ushort Y { get { return y; } set { y = value; } }

		/// <summary>
		/// The first angle.
		/// </summary>
		public int RawAngle1 { get { return angle1; } set { angle1 = value; } }

		/// <summary>
		/// The first angle as a floating point value.
		/// </summary>
		public double Angle1 { get { return NFRecord.AngleToDoubleN(angle1); } set { angle1 = NFRecord.AngleFromDoubleN(value); } }

		/// <summary>
		/// The second angle.
		/// </summary>
		[CLSCompliant(false)]
		public int RawAngle2 { get { return angle2; } set { angle2 = value; } }

		/// <summary>
		/// The second angle as a floating point value.
		/// </summary>
		public double Angle2 { get { return NFRecord.AngleToDoubleN(angle2); } set { angle2 = NFRecord.AngleFromDoubleN(value); } }

		/// <summary>
		/// The third angle.
		/// </summary>
		[CLSCompliant(false)]
		public int RawAngle3 { get { return angle3; } set { angle3 = value; } }

		/// <summary>
		/// The third angle as a floating point value.
		/// </summary>
		public double Angle3 { get { return NFRecord.AngleToDoubleN(angle3); } set { angle3 = NFRecord.AngleFromDoubleN(value); } }

		#endregion
	}

	/// <summary>
	/// Fingerprint double core class.
	/// </summary>
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct NFDoubleCore
	{
		private ushort x;
		private ushort y;

		/// <summary>
		/// Constructs NFDoubleCore object from double core information.
		/// </summary>
		/// <param name="x">The X position of the core.</param>
		/// <param name="y">The Y position of the core.</param>
		[CLSCompliant(false)]
		public NFDoubleCore(ushort x, ushort y)
		{
			this.x = x;
			this.y = y;
		}

		/// <summary>
		/// Returns string representation of the object.
		/// </summary>
		/// <returns>Returns string representation of the object.</returns>
		public override string ToString()
		{
			return string.Format("{{X={0}, Y={1}}}", x, y);
		}

		#region Public properties

		/// <summary>
		/// The X position of the core.
		/// </summary>
		public ushort X { get { return x; } set { x = value; } }

		/// <summary>
		/// The Y position of the core.
		/// </summary>
		public ushort Y { get { return y; } set { y = value; } }

		#endregion
	}
}
