// Stand-in for the Unity Localization package: the string database reads an entry from the table
// file shipped in src/Localization (copied to Localization/ beside the assemblies), one
// "key=value" a line; the handle it returns is done at once.
using System;
using System.IO;
using UnityEngine.Localization.Tables;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.Localization.Tables
{
	public struct TableReference
	{
		public string TableCollectionName;

		public static implicit operator TableReference(string theName) => new TableReference { TableCollectionName = theName };
	}

	public struct TableEntryReference
	{
		public string Key;

		public static implicit operator TableEntryReference(string theKey) => new TableEntryReference { Key = theKey };
	}
}

namespace UnityEngine.Localization.Settings
{
	public static class LocalizationSettings
	{
		public static LocalizedStringDatabase StringDatabase { get; } = new LocalizedStringDatabase();
	}

	public class LocalizedStringDatabase
	{
		public AsyncOperationHandle<string> GetLocalizedStringAsync(TableReference theTable, TableEntryReference theEntry)
		{
			string thePath = Path.Combine(AppContext.BaseDirectory, "Localization", theTable.TableCollectionName + ".txt");
			string theResult = null;
			foreach (string theLine in File.ReadAllLines(thePath))
			{
				if (theLine.StartsWith(theEntry.Key + "=", StringComparison.Ordinal))
				{
					theResult = theLine.Substring(theEntry.Key.Length + 1);
				}
			}
			return new AsyncOperationHandle<string>(theResult);
		}
	}
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
	public class AsyncOperationHandle<T>
	{
		public bool IsDone => true;
		public T Result { get; }

		// The handle is done at once, so a handler added later runs at once.
		public event Action<AsyncOperationHandle<T>> Completed
		{
			add => value(this);
			remove { }
		}

		public AsyncOperationHandle(T theResult)
		{
			Result = theResult;
		}
	}
}
