/*
 * A list of key/value pairs that, unlike a dictionary, keeps repeated keys in insertion order.
 */
using System.Collections.Generic;

namespace BriviRa.Quamelix.AddinFramework
{
	public class ListWithDuplicates<TKey, TValue> : List<KeyValuePair<TKey, TValue>>
	{
		public ListWithDuplicates()
		{
		}

		public void Add(TKey key, TValue value)
		{
			var kv = new KeyValuePair<TKey, TValue>(key, value);
			base.Add(kv);
		}
	}
}
