using System;
using System.Collections.Generic;
using System.Text;


namespace PriroNia.Common.Extensions
{
	/// <summary>
	/// Provides debug reporting extension methods for <see cref="IEnumerable{T}"/> types.
	/// </summary>
	public static class IEnumerableExtensions
	{
		/// <summary>
		/// Gets a debug reporting string for an <see cref="IEnumerable{T}"/> using the arbitrary T type's ToString() method.
		/// </summary>
		/// <typeparam name="T">Any type.</typeparam>
		public static String ToDebugString<T>(this IEnumerable<T> enumerable)
			where T : class
		{
			// stringify
			var builder = new StringBuilder();
			foreach (var part in enumerable)
			{
				// A separator goes before every element except the first. An empty sequence gives
				// "[]".
				if (builder.Length > 0)
				{
					builder.Append(", ");
				}
				// Null elements print as "null" instead of vanishing, so they still show up in the
				// output.
				builder.Append(part == null ? "null" : part.ToString());
			}
			return $"[{builder}]";
		}
	}
}
