using System;
using System.Collections.Generic;
using System.Text;


namespace PriroNia.Common.Extensions
{
	/// <summary>
	/// Provides debug reporting extension methods for <see cref="IDictionary{TKey,TValue}"/> types.
	/// </summary>
	public static class IDictionaryExtensions
	{
		/// <summary>
		/// Gets a debug reporting string for an <see cref="IDictionary{TKey,TValue}" /> instance with an object type.
		/// </summary>
		public static String ToDebugString(this IDictionary<String, Object> dictionary)
		{
			// stringify
			var builder = new StringBuilder();
			foreach (var key in dictionary.Keys)
			{
				// The builder is empty only before the first entry, so the separator falls between
				// entries. An empty dictionary gives "[]".
				if (builder.Length > 0)
				{
					builder.Append(", ");
				}
				// A null value interpolates as empty text, so it prints as "key: ".
				builder.Append($"{key}: {dictionary[key]}");
			}
			return $"[{builder}]";
		}

		/// <summary>
		/// Gets a debug reporting string for an <see cref="IDictionary{TKey,TValue}" /> instance with a string type.
		/// </summary>
		public static String ToDebugString(this IDictionary<String, String> dictionary)
		{
			// stringify
			var builder = new StringBuilder();
			foreach (var key in dictionary.Keys)
			{
				if (builder.Length > 0)
				{
					builder.Append(", ");
				}
				// Same layout as the object overload. For example, {a: "1", b: "2"} gives "[a: 1,
				// b: 2]".
				builder.Append($"{key}: {dictionary[key]}");
			}
			return $"[{builder}]";
		}

		/// <summary>
		/// Gets a debug reporting string for an <see cref="IDictionary{TKey,TValue}" /> instance with a string and list value types.
		/// </summary>
		public static String ToDebugString<T>(this IDictionary<String, List<T>> dictionary)
			where T : class
		{
			// stringify
			var builder = new StringBuilder();
			foreach (var key in dictionary.Keys)
			{
				if (builder.Length > 0)
				{
					builder.Append(", ");
				}
				// Each list is formatted by ListExtensions, which gives nested brackets such as
				// "[k: [x, y]]". A null list throws NullReferenceException in that method's
				// foreach.
				builder.Append($"{key}: {dictionary[key].ToDebugString()}");
			}
			return $"[{builder}]";
		}
	}
}
