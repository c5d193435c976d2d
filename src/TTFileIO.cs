using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Reads every file of the data folder into TTDataStore, one file a frame, then raises
/// EventFinishedReadingAllData.
/// </summary>
public class TTFileIO : KGFObject
{
	public event Action EventFinishedReadingAllData;

	public void StartReadingAllData()
	{
		StartCoroutine(ReadAllData());
	}

	IEnumerator ReadAllData()
	{
		TTDataStore theDataStore = KGFAccessor.GetObject<TTDataStore>();
		string theDataPath = Path.Combine(Application.persistentDataPath, "Data");
		string[] theFiles = Directory.Exists(theDataPath) ? Directory.GetFiles(theDataPath) : new string[0];
		Array.Sort(theFiles, StringComparer.Ordinal);
		foreach (string theFile in theFiles)
		{
			theDataStore.itsFiles[Path.GetFileName(theFile)] = File.ReadAllText(theFile);
			yield return null;
		}
		Debug.Log($"[TTFileIO] Finished reading all data ({theFiles.Length} files)");
		EventFinishedReadingAllData?.Invoke();
	}
}
