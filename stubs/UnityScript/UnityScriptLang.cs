// Stand-in for UnityScript.Lang: the dynamic Array the scripts use.
using System;
using System.Collections;

namespace UnityScript.Lang
{
	public class Array : CollectionBase
	{
		public Array()
		{
		}

		/// <summary>
		/// This is read-only here; UnityScript's length can also be set to resize the array.
		/// </summary>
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
}
