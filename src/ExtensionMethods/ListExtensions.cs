/*
 * Adds a list ForEach that throws on a null action, re-reading Count each pass.
 */
using System;
using System.Collections.Generic;

namespace DateExtractor.ExtensionMethods
{
	internal static class ListExtensions
	{
		public static void ForEach<T> (this List<T> list, Action<T> action)
		{
			if(action == null)
			{
				throw new ArgumentNullException("action");
			}

			for(int i = 0; i < list.Count; i++)
			{
				action(list[i]);
			}
		}
	}
}
