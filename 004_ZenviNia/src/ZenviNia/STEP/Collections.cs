using System.Collections.Generic;

namespace ZenviNia.STEP
{
	/// <summary>An unordered collection of instances, as STEP's SET.</summary>
	public class SET<T> : List<T>
	{
		public SET() : base() { }
		public SET(IEnumerable<T> items) : base(items) { }
	}
	/// <summary>Three values of one type, as along X, Y and Z.</summary>
	public class Triple<T>
	{
		public T X { get; }
		public T Y { get; }
		public T Z { get; }
		public Triple(T x, T y, T z) { X = x; Y = y; Z = z; }
	}
	/// <summary>Values by index that grow as needed; an index never set gives the default value.</summary>
	public class StructureArray<T>
	{
		readonly List<T> mItems = new List<T>();
		readonly T mDefault;
		public StructureArray(T defaultValue, int capacity)
		{
			mDefault = defaultValue;
			mItems.Capacity = capacity;
		}
		public T this[int index]
		{
			get { return index >= 0 && index < mItems.Count ? mItems[index] : mDefault; }
			set
			{
				while (mItems.Count <= index)
					mItems.Add(mDefault);
				mItems[index] = value;
			}
		}
	}
}
