using System;
using System.Collections.Generic;
using System.Collections.Specialized;


namespace PriroNia.Common.Extensions
{
	/// <summary>
	/// Provides conversion extension methods for <see cref="NameValueCollection"/> types.
	/// </summary>
	public static class NameValueCollectionExtensions
	{
		/// <summary>
		/// Get's a <see cref="NameValueCollection" /> as a <see cref="Dictionary{TKey,TValue}" />, with typed string keys and generic values.
		/// </summary>
		public static Dictionary<String, Object> ToDictionary(this NameValueCollection nameValueCollection)
		{
			var parameters = new Dictionary<String, Object>();
			// A NameValueCollection can hold a null key. Add then throws ArgumentNullException.
			foreach (var key in nameValueCollection.AllKeys)
			{
				// When a key has several values, the indexer returns them joined with commas as
				// one string.
				parameters.Add(key, nameValueCollection[key]);
			}
			return parameters;
		}
	}
}
