using System;
using System.Collections.Generic;
using System.Text;


namespace PriroNia.Common.Extensions
{
	/// <summary>
	/// Provides debug reporting extension methods for <see cref="List{T}"/> types.
	/// </summary>
	public static class ListExtensions
	{
		/// <summary>
		/// Gets a debug reporting string for a <see cref="List{T}" /> using the arbitrary T type's ToString() method.
		/// </summary>
		/// <typeparam name="T">Any type.</typeparam>
		public static String ToDebugString<T>(this List<T> list)
			where T : class
		{
			// stringify
			var builder = new StringBuilder();
			// For a List<T>, this overload wins over the IEnumerable one because it is more
			// specific. The output is identical.
			foreach (var part in list)
			{
				if (builder.Length > 0)
				{
					builder.Append(", ");
				}
				// Null elements print as "null", matching the IEnumerable version.
				builder.Append(part == null ? "null" : part.ToString());
			}
			return $"[{builder}]";
		}
	}
}
