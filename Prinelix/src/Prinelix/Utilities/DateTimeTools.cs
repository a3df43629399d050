/*
 * DateTime helpers: subtract fractional hours, and parse text through DateTime.Parse under the
 * current culture.
 */
using System;
using UnityEngine;

namespace Prinelix.Utilities
{
	public static class DateTimeTools
	{
		public static DateTime RemoveHours(this DateTime time, float hours)
		{
			return time.AddHours(-hours);
		}

		public static DateTime CreateFromString(string value)
		{
			return DateTime.Parse(value);
		}
	}
}
