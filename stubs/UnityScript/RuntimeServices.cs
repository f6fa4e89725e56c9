// Stand-in for Boo.Lang and Boo.Lang.Runtime: the helpers the converted scripts call.
using System;

namespace Boo.Lang
{
	// Placeholder so that `using Boo.Lang;` resolves.
	public static class Builtins
	{
	}
}

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static string op_Addition(string lhs, string rhs)
		{
			return lhs + rhs;
		}

		// An enum is formatted as its name by ToString().
		public static string op_Addition(string lhs, object rhs)
		{
			return lhs + (rhs == null ? string.Empty : rhs.ToString());
		}

		public static bool EqualityOperator(object lhs, object rhs)
		{
			return object.Equals(lhs, rhs);
		}

		public static object Coerce(object value, Type toType)
		{
			if (toType.IsInstanceOfType(value))
				return value;
			return Convert.ChangeType(value, toType);
		}
	}
}
