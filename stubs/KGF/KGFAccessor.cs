// Stand-in for the KGF framework's KGFAccessor: the registry of live KGFObjects, looked up by type.
// A destroyed object compares equal to null and is passed over, as the engine treats it.
using System.Collections.Generic;

public static class KGFAccessor
{
	static readonly List<KGFObject> itsObjects = new List<KGFObject>();

	public static void AddObject(KGFObject theObject)
	{
		itsObjects.RemoveAll(theOld => theOld == null);
		itsObjects.Add(theObject);
	}

	public static T GetObject<T>() where T : class
	{
		List<T> theObjects = GetObjects<T>();
		return theObjects.Count > 0 ? theObjects[0] : null;
	}

	public static List<T> GetObjects<T>() where T : class
	{
		List<T> theObjects = new List<T>();
		foreach (KGFObject theObject in itsObjects)
		{
			if (theObject != null && theObject is T theMatch)
			{
				theObjects.Add(theMatch);
			}
		}
		return theObjects;
	}
}
