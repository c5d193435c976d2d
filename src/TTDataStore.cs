using System.Collections.Generic;

/// <summary>
/// Holds what TTFileIO has read: each data file's text under its file name.
/// </summary>
public class TTDataStore : KGFObject
{
	public Dictionary<string, string> itsFiles = new Dictionary<string, string>();
}
