/*
 * String helpers: truncation to a shared, settable maximum length, and title-casing under the
 * current culture.
 */
using System;
using UnityEngine;

namespace Prinelix.Utilities
{
	public static class StringTools
	{
		public static int MAX_LENGTH = 500;
		public static void SetTruncateLength(int length)
		{
			MAX_LENGTH = length;
		}

		public static string Truncate(this string input)
		{
			if (String.IsNullOrEmpty(input))
			{
				return String.Empty;
			}
			
			// With MAX_LENGTH 500, a 600-character input becomes its first 500 characters followed
			// by a newline and "...".
			if (input.Length > MAX_LENGTH)
			{
				return input.Substring(0, MAX_LENGTH) + "\n...";
			}
			
			return input;
		}

		public static string ToTitleCase(this string s)
		{
			return System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(s.ToLower());
		}
	}
}
