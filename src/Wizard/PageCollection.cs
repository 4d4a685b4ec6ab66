using System;
using System.Collections;

namespace Norvilin.TemplateManager
{
	/// <summary>
	/// Typed list of wizard pages, indexed from 0. frmPage shows index N-1 as page N, and the
	/// indexer casts, so only Page items may be stored.
	/// </summary>
	internal class PageCollection : CollectionBase
	{
		// Default collection indexer
		public Page this[Int32 index]
		{
			get { return (Page)List[index]; }
			set { List[index] = value; }
		}
		// Collection method Add
		public Int32 Add(Page value) 
		{
			return List.Add(value);
		}

		// Collection method IndexOf
		public Int32 IndexOf(Page value) 
		{
			return List.IndexOf(value);
		}

		// Collection method Insert
		public void Insert(Int32 index, Page value) 
		{
			List.Insert(index, value);
		}

		// Collection method Remove
		public void Remove(Page value) 
		{
			List.Remove(value);
		}
        
		// Collection method Contains
		public Boolean Contains(Page value) 
		{
			return List.Contains(value);
		}
	}
}
