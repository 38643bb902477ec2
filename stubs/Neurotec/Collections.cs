// Stands in for the Neurotec SDK core's collections: views over lists the native libraries keep
// (objects owned by an NObject, static lists such as the scanners, and structure lists).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Neurotec
{
	public class NObjectStaticReadOnlyCollection<T> : Collection<T> where T : NObject
	{
		public delegate int GetCountDelegate(out int value);
		public delegate int GetItemDelegate(int index, out IntPtr value);
		public delegate T FromHandleDelegate(IntPtr handle);
		public delegate T FromHandleWithOwnerDelegate(IntPtr handle, NObject owner);

		private readonly Func<IntPtr, T> fromHandle;

		protected NObjectStaticReadOnlyCollection(NObject owner, GetCountDelegate getCount, GetItemDelegate getItem, FromHandleWithOwnerDelegate fromHandle)
			: this(getCount, getItem, (Func<IntPtr, T>)(h => fromHandle(h, owner)))
		{
		}

		protected NObjectStaticReadOnlyCollection(GetCountDelegate getCount, GetItemDelegate getItem, FromHandleDelegate fromHandle)
			: this(getCount, getItem, (Func<IntPtr, T>)(h => fromHandle(h)))
		{
		}

		private NObjectStaticReadOnlyCollection(GetCountDelegate getCount, GetItemDelegate getItem, Func<IntPtr, T> fromHandle)
		{
			this.fromHandle = fromHandle;
			int count;
			NResult.Check(getCount(out count));
			for (int i = 0; i < count; i++)
			{
				IntPtr handle;
				NResult.Check(getItem(i, out handle));
				Items.Add(fromHandle(handle));
			}
		}

		public T this[IntPtr handle]
		{
			get { int index = IndexOf(handle); return index < 0 ? null : this[index]; }
		}

		public int IndexOf(IntPtr handle)
		{
			for (int i = 0; i < Count; i++)
			{
				if (this[i].Handle == handle) return i;
			}
			return -1;
		}

		protected T AddItem(IntPtr handle)
		{
			T item = fromHandle(handle);
			Items.Add(item);
			return item;
		}

		protected T RemoveItemNoDispose(int index)
		{
			if (index < 0) return null;
			T item = this[index];
			Items.RemoveAt(index);
			return item;
		}
	}

	public class NObjectCollection<T> where T : NObject
	{
		public delegate int GetCountDelegate(IntPtr handle, out int value);
		public delegate int GetItemDelegate(IntPtr handle, int index, out IntPtr value);
		public delegate T FromHandleDelegate(IntPtr handle);
		public delegate int SetCapacityDelegate(IntPtr handle, int value);
		public delegate int RemoveDelegate(IntPtr handle, int index);
		public delegate int RemoveRangeDelegate(IntPtr handle, int index, int count);
		public delegate int ClearDelegate(IntPtr handle);

		private readonly GetCountDelegate getCount;
		private readonly FromHandleDelegate fromHandle;
		internal readonly List<T> Wrappers = new List<T>();

		protected NObjectCollection(NObject owner, GetCountDelegate getCount, GetItemDelegate getItem, FromHandleDelegate fromHandle,
			GetCountDelegate getCapacity, SetCapacityDelegate setCapacity, RemoveDelegate remove, RemoveRangeDelegate removeRange, ClearDelegate clear)
		{
			Owner = owner;
			this.getCount = getCount;
			this.fromHandle = fromHandle;
		}

		protected NObject Owner { get; private set; }

		public int Count
		{
			get { int value; NResult.Check(getCount(Owner.Handle, out value)); GC.KeepAlive(Owner); return value; }
		}

		protected T AddItem(IntPtr handle)
		{
			T item = fromHandle(handle);
			Wrappers.Add(item);
			return item;
		}
	}

	public class NStructCollection<T> where T : struct
	{
		public delegate int GetCountDelegate(IntPtr handle, out int value);
		public delegate int SetCapacityDelegate(IntPtr handle, int value);
		public delegate int GetDelegate(IntPtr handle, int index, out T value);
		public delegate int GetAllDelegate(IntPtr handle, IntPtr values);
		public delegate int SetDelegate(IntPtr handle, int index, ref T value);
		public delegate int AddDelegate(IntPtr handle, ref T value);
		public delegate int InsertDelegate(IntPtr handle, int index, ref T value);
		public delegate int RemoveDelegate(IntPtr handle, int index);
		public delegate int RemoveRangeDelegate(IntPtr handle, int index, int count);
		public delegate int ClearDelegate(IntPtr handle);

		private readonly NObject owner;
		private readonly GetCountDelegate getCount;
		private readonly GetDelegate get;

		protected NStructCollection(NObject owner, GetCountDelegate getCount, GetCountDelegate getCapacity, SetCapacityDelegate setCapacity,
			GetDelegate get, GetAllDelegate getAll, SetDelegate set, AddDelegate add, InsertDelegate insert, RemoveDelegate remove,
			RemoveRangeDelegate removeRange, ClearDelegate clear)
		{
			this.owner = owner;
			this.getCount = getCount;
			this.get = get;
		}

		public int Count
		{
			get { int value; NResult.Check(getCount(owner.Handle, out value)); GC.KeepAlive(owner); return value; }
		}

		public T this[int index]
		{
			get { T value; NResult.Check(get(owner.Handle, index, out value)); GC.KeepAlive(owner); return value; }
		}
	}

	public class NStructArrayCollection<T, TBase> where T : struct where TBase : struct
	{
		public delegate int GetCountDelegate(IntPtr handle, int baseIndex, out int value);
		public delegate int GetDelegate(IntPtr handle, int baseIndex, int index, out T value);
		public delegate int GetAllDelegate(IntPtr handle, int baseIndex, IntPtr values);
		public delegate int SetDelegate(IntPtr handle, int baseIndex, int index, ref T value);
		public delegate int AddDelegate(IntPtr handle, int baseIndex, ref T value);
		public delegate int InsertDelegate(IntPtr handle, int baseIndex, int index, ref T value);
		public delegate int RemoveDelegate(IntPtr handle, int baseIndex, int index);
		public delegate int RemoveRangeDelegate(IntPtr handle, int baseIndex, int index, int count);
		public delegate int ClearDelegate(IntPtr handle, int baseIndex);

		private readonly NObject owner;
		private readonly GetCountDelegate getCount;
		private readonly GetDelegate get;

		protected NStructArrayCollection(NObject owner, NStructCollection<TBase> baseCollection, GetCountDelegate getCount, GetDelegate get,
			GetAllDelegate getAll, SetDelegate set, AddDelegate add, InsertDelegate insert, RemoveDelegate remove,
			RemoveRangeDelegate removeRange, ClearDelegate clear)
		{
			this.owner = owner;
			this.getCount = getCount;
			this.get = get;
		}

		public T[] this[int baseIndex]
		{
			get
			{
				int count;
				NResult.Check(getCount(owner.Handle, baseIndex, out count));
				T[] values = new T[count];
				for (int i = 0; i < count; i++) NResult.Check(get(owner.Handle, baseIndex, i, out values[i]));
				GC.KeepAlive(owner);
				return values;
			}
		}
	}
}
