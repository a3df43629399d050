/*
 * Non-negative counter struct that converts to true while above zero; -- clamps at 0, so
 * decrements beyond zero are lost.
 */
using UnityEngine;

namespace Prinelix.Utilities
{
	public struct Condition
	{
		private int _value;

		public int Value
		{
			get
			{
				return this._value;
			}
		}

		public static Condition operator ++(Condition condition)
		{
			condition._value++;
			return condition;
		}

		public static Condition operator --(Condition condition)
		{
			condition._value--;
			if (condition._value < 0)
			{
				condition._value = 0;
			}
			return condition;
		}

		public static implicit operator bool(Condition condition)
		{
			return condition._value > 0;
		}
	}
}
