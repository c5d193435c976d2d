// Stand-in for the Unity engine's Object, Component and Behaviour: names, the owning GameObject,
// the enabled flag, and the engine's rule that a destroyed object compares equal to null.
namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool itsDestroyed;

		public static bool operator ==(Object theA, Object theB)
		{
			bool theANull = ReferenceEquals(theA, null) || theA.itsDestroyed;
			bool theBNull = ReferenceEquals(theB, null) || theB.itsDestroyed;
			return theANull || theBNull ? theANull && theBNull : ReferenceEquals(theA, theB);
		}

		public static bool operator !=(Object theA, Object theB) => !(theA == theB);

		public override bool Equals(object theOther) => theOther is Object theObject && this == theObject;

		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}
}
