using System;

namespace Sellaren {
	public static class ArrayExtensions {

		/// <summary>
		/// This method allows to delete an Array index
		/// </summary>

		public static T[] RemoveAt<T>(this T[] source, int index)
		{
			// With length 5 and index 2, elements 0–1 are copied, then 3–4 go into dest[2..3]. A
			// length of 0 gives a negative size, which throws.
			T[] dest = new T[source.Length - 1];
			if (index > 0) {
				//copy up to index element
				Array.Copy(source, 0, dest, 0, index);
			}
			if (index < source.Length - 1) {
				//copy after index to end
				Array.Copy(source, index + 1, dest, index, source.Length - index - 1);
			}
			return dest;
		}

		/// <summary>
		/// Average arithmetic mean [(1+2+4+...)/n]
		/// </summary>
		public static float GetAverage(this float[] source)
		{
			float total = 0;
			int length = source.Length;
			for(int i = 0; i < length; i++)
			{
				total += source[i];
			}
			// An empty array gives 0f/0, which is NaN.
			return total / length;
		}

		/// <summary>
		/// Get Median
		/// </summary>
		public static float GetMedian(this float[] source)
		{
			var sortedList = source;
			// sortedList is the same array as source, so the caller's array is sorted in place.
			Array.Sort (sortedList);
			var count = sortedList.Length;
			if (count == 0) {
				//this is not supposed to happen
				throw new InvalidOperationException("Empty collection");
			} else if (count % 2 == 0) {
				// count is even, average two middle elements
				float a = sortedList [count / 2 - 1];
				float b = sortedList [count / 2];
				// For {1, 3, 5, 7} this gives (3 + 5) / 2 = 4.
				return (a + b) / 2;
			} else {
				// count is odd, return the middle element
				return sortedList [count / 2];
			}
		}
	}
}
