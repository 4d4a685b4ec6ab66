/*
 * String-to-string dictionary over DictionaryBase; the indexer casts stored values to string, and
 * reading a missing key gives null.
 */
using System.Collections;

namespace Norvilin.TemplateManager
{
	public class StringStringDictionary : DictionaryBase
	{
		// This type provides the default indexer for the DictionaryBase.
		public string this[string key] 
		{
			get 
			{
				return (string) Dictionary[key];
			}
			set 
			{
				Dictionary[key] = value;
			}
		}

		public ICollection Keys 
		{
			get 
			{
				return Dictionary.Keys;
			}
		}

		public ICollection Values 
		{
			get 
			{
				return Dictionary.Values;
			}
		}

		/// <summary>
		/// Add throws on a duplicate key, while the indexer setter overwrites it.
		/// </summary>
		public void Add(string key, string value) 
		{
			Dictionary.Add(key, value);
		}

		public bool Contains(string key) 
		{
			return Dictionary.Contains (key);
		}

		public void Remove(string key) 
		{
			Dictionary.Remove(key);
		}
	}
}
