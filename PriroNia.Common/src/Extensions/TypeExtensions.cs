using System;
using System.Linq;


namespace PriroNia.Common.Extensions
{
	/// <summary>
	/// Provides debug reporting extension methods for <see cref="Type"/> types.
	/// </summary>
	public static class TypeExtensions
	{
		/// <summary>
		/// Gets a debug reporting string for a <see cref="Type" /> instance.
		/// </summary>
		public static String ToDebugString(this Type type)
		{
			// Only one level of type arguments is expanded, and Name keeps the arity suffix.
			// Dictionary<string, List<int>> gives "Dictionary`2<String,List`1>".
			return type.IsGenericType ? $"{type.Name}<{String.Join(@",", type.GenericTypeArguments.Select(t => t.Name))}>" : type.Name;
		}
	}
}
