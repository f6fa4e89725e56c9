// Stand-in for UnityScript.Lang: the dynamic Array and the runtime helpers the converted scripts call.
using System;
using System.Collections;

namespace UnityScript.Lang
{
	public class Array : CollectionBase
	{
		public Array()
		{
		}

		public int length
		{
			get { return Count; }
		}

		public object this[int index]
		{
			get { return List[index]; }
			set { List[index] = value; }
		}

		public int Push(object value)
		{
			List.Add(value);
			return Count;
		}

		public object Pop()
		{
			object last = List[Count - 1];
			RemoveAt(Count - 1);
			return last;
		}
	}

	public static class Extensions
	{
		public static int get_length(System.Array a)
		{
			return a.Length;
		}
	}

	public static class UnityRuntimeServices
	{
		public static IEnumerator GetEnumerator(object o)
		{
			Type type = o as Type;
			if (type != null && type.IsEnum)
				return Enum.GetValues(type).GetEnumerator();
			return ((IEnumerable)o).GetEnumerator();
		}

		// Writes an updated loop variable back to the collection; the callers pass the element
		// unchanged, so nothing is needed here.
		public static void Update(IEnumerator e, object newValue)
		{
		}
	}
}
