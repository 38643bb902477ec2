using System;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics
{
	public partial class NesmMatchDetails : NInfoObject
	{
		#region Public class
		[Serializable]
		public sealed class NesmIrisMatchDetailsCollection : System.Collections.IList
		{
			private NesmMatchDetails owner;
			private NesmIrisMatchDetails[] items;

			internal NesmIrisMatchDetailsCollection(NesmMatchDetails owner)
			{
				this.owner = owner;
				int count = owner.data.IrisCount;
				items = new NesmIrisMatchDetails[count];
				IntPtr ptr = owner.data.Irises;
				for (int i = 0; i != count; i++)
				{
					items[i] = new NesmIrisMatchDetails(ref ptr, owner);
				}
			}

			internal void Dispose()
			{
				for (int i = 0, n = items.Length; i != n; i++)
					items[i].Dispose();
				items = null;
			}

			internal void Update()
			{
				for (int i = 0, n = items.Length; i != n; i++)
					items[i].Update();
			}

			public bool Contains(NesmIrisMatchDetails value)
			{
				return (IndexOf(value) != -1);
			}

			public int IndexOf(NesmIrisMatchDetails value)
			{
				owner.Check();
				for (int i = 0, n = items.Length; i != n; i++)
				{
					if (items[i] == value)
					{
						return i;
					}
				}
				return -1;
			}

			#region IList Members

			public NesmIrisMatchDetails this[int index]
			{
				get
				{
					owner.Check();
					return items[index];
				}
			}

			bool System.Collections.IList.IsReadOnly
			{
				get { owner.Check(); return true; }
			}

			object System.Collections.IList.this[int index]
			{
				get { return this[index]; }
				set { owner.Check(); throw new NotSupportedException(); }
			}

			void System.Collections.IList.RemoveAt(int index)
			{
				owner.Check();
				throw new NotSupportedException();
			}

			void System.Collections.IList.Insert(int index, object value)
			{
				owner.Check();
				throw new NotSupportedException();
			}

			void System.Collections.IList.Remove(object value)
			{
				owner.Check();
				throw new NotSupportedException();
			}

			bool System.Collections.IList.Contains(object value)
			{
				owner.Check();
				return Contains((NesmIrisMatchDetails)value);
			}

			void System.Collections.IList.Clear()
			{
				owner.Check();
				throw new NotSupportedException();
			}

			int System.Collections.IList.IndexOf(object value)
			{
				return IndexOf((NesmIrisMatchDetails)(value));
			}

			int System.Collections.IList.Add(object value)
			{
				owner.Check();
				throw new NotSupportedException();
			}

			bool System.Collections.IList.IsFixedSize
			{
				get { owner.Check(); return true; }
			}

			#endregion

			#region ICollection Members

			bool System.Collections.ICollection.IsSynchronized
			{
				get { owner.Check(); return false; }
			}

			public int Count
			{
				get { owner.Check(); return items.Length; }
			}

			void System.Collections.ICollection.CopyTo(Array array, int index)
			{
				owner.Check();
				items.CopyTo(array, index);
			}

			object System.Collections.ICollection.SyncRoot
			{
				get { owner.Check(); return items; }
			}

			#endregion

			#region IEnumerable Members

			public System.Collections.IEnumerator GetEnumerator()
			{
				owner.Check();
				return items.GetEnumerator();
			}

			#endregion
		}

		[StructLayout(LayoutKind.Sequential)]
		protected sealed class MatchDetailsData
		{
			internal int Score;
			internal int IrisCount;
			internal IntPtr Irises = IntPtr.Zero;
		}
		#endregion
	}
}
