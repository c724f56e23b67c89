// Stand-in for the Boo runtime's Boo.Lang.Runtime.RuntimeServices (headless, only the members the game calls).
using System;
using System.Globalization;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static bool EqualityOperator(object lhs, object rhs)
		{
			if (ReferenceEquals(lhs, rhs))
				return true;
			if (lhs == null)
				return rhs.Equals(null);
			if (rhs == null)
				return lhs.Equals(null);
			if (IsNumeric(lhs.GetType()) && IsNumeric(rhs.GetType()))
			{
				if (IsIntegral(lhs) && IsIntegral(rhs))
					return Convert.ToDecimal(lhs) == Convert.ToDecimal(rhs);
				return Convert.ToDouble(lhs) == Convert.ToDouble(rhs);
			}
			return lhs.Equals(rhs);
		}

		public static object Coerce(object value, Type toType)
		{
			if (value == null || toType.IsInstanceOfType(value))
				return value;
			if (IsNumeric(value.GetType()) && IsNumeric(toType))
				return Convert.ChangeType(value, toType, CultureInfo.InvariantCulture);
			throw new InvalidCastException("Cannot coerce " + value.GetType() + " to " + toType + ".");
		}

		public static string op_Addition(string lhs, object rhs)
		{
			return lhs + Convert.ToString(rhs, CultureInfo.InvariantCulture);
		}

		static bool IsNumeric(Type type)
		{
			if (type.IsEnum)
				return false;
			TypeCode code = Type.GetTypeCode(type);
			return code >= TypeCode.SByte && code <= TypeCode.Decimal;
		}

		static bool IsIntegral(object value)
		{
			TypeCode code = Type.GetTypeCode(value.GetType());
			return code >= TypeCode.SByte && code <= TypeCode.UInt64;
		}
	}
}
