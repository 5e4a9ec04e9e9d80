using System;
using System.Security.Cryptography;
using System.Collections;

namespace Peldevio.ApplicationBlocks.Algorithms
{
	/// <summary>
	/// Array related algorithms
	/// </summary>
	public class ArrayAlgorithms
	{
		/// <summary>
		/// Check if duplicate string exists in the array list
		/// </summary>
		/// <param name="stringList">String array list</param>
		/// <param name="ignoreCase">Ignores case when set to true</param>
		/// <returns>true if has duplicate; false otherwise</returns>
		public static bool HasDuplicateString(ArrayList stringList, bool ignoreCase)
		{
			// ToArray(typeof(string)) throws InvalidCastException if any element is not a string;
			// null elements pass through as null entries.
			string[] arr = (string[])(stringList.ToArray(typeof(string)));
			return Duplicate(arr, stringList.Count, ignoreCase);
		}

		/// <summary>
		/// Check if duplicate string exists in string array
		/// </summary>
		/// <param name="stringArray">Source string array</param>
		/// <param name="ignoreCase">Ignores case when set to true</param>
		/// <returns>true if has duplicate; false otherwise</returns>
		public static bool HasDuplicateString(string[] stringArray, bool ignoreCase)
		{
			// A null array throws here on Length; an empty or single-element array returns false.
			return Duplicate(stringArray, stringArray.Length, ignoreCase);
		}

		/// <summary>
		/// Check if the array list has blank string
		/// </summary>
		/// <param name="stringList">String array list</param>
		/// <returns>true if has blank string; false otherwise</returns>
		public static bool HasBlankString(ArrayList stringList)
		{
			string[] arr = (string[])(stringList.ToArray(typeof(string)));
			return Contains(arr, stringList.Count, string.Empty, false);
		}

		/// <summary>
		/// Check if string array contains blank string
		/// </summary>
		/// <param name="stringArray">Source string array</param>
		/// <returns>true if contains blank string; false otherwise</returns>
		public static bool HasBlankString(string[] stringArray)
		{
			return Contains(stringArray, stringArray.Length, string.Empty, false);
		}

		/// <summary>
		/// Check if string array has duplicate values
		/// </summary>
		/// <param name="a">Source string array</param>
		/// <param name="n">Array length</param>
		/// <param name="ignoreCase">Ignores case when set to true</param>
		/// <returns>true if has duplicate; false otherwise</returns>
		private static bool Duplicate(string[] a, int n, bool ignoreCase)
		{
			bool hasDuplicate = false;

			if (n > 1)
			{
				// Recursion depth grows with n, one frame per element, so very long arrays can
				// exhaust the stack; each level then rescans its prefix, giving quadratic
				// comparisons.
				hasDuplicate = Duplicate(a, n-1, ignoreCase);

				if (!hasDuplicate)
					hasDuplicate = Contains(a, n-1, a[n-1], ignoreCase);
			}
			return hasDuplicate;
		}

		/// <summary>
		/// Recursive method to check if string array has the specified string
		/// </summary>
		/// <param name="a">Source string array</param>
		/// <param name="n">Array length</param>
		/// <param name="value">String to search</param>
		/// <param name="ignoreCase">Ignores case when set to true</param>
		/// <returns>true if has the specified string; false otherwise</returns>
		private static bool Contains(string[] a, int n, string value, bool ignoreCase)
		{
			bool contains = false;

			if (n > 0)
			{
				// Scans from index 0 upward; stops comparing once a match is found lower down.
				contains = Contains(a, n-1, value, ignoreCase);

				if (!contains)
					contains = (String.Compare(a[n-1], value, ignoreCase) == 0);
			}
			return contains;
		}
	}
}
