// Stand-in for the Unity engine's GameObject: components, activation and the order in which the
// engine sends Awake and OnEnable (at once on an active object, on SetActive(true) otherwise).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> itsComponents = new List<Component>();

		public bool activeSelf { get; private set; } = true;

		public GameObject(string theName)
		{
			name = theName;
			PlayerLoop.itsObjects.Add(this);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T theComponent = new T { gameObject = this, name = name };
			itsComponents.Add(theComponent);
			if (activeSelf)
			{
				PlayerLoop.Wake(theComponent);
			}
			return theComponent;
		}

		public T GetComponent<T>() where T : class
		{
			foreach (Component theComponent in itsComponents)
			{
				if (theComponent is T theMatch) return theMatch;
			}
			return null;
		}

		public void SetActive(bool theActive)
		{
			// A destroyed object is quietly ignored in this stub, unlike Unity, which throws a
			// MissingReferenceException.
			if (activeSelf == theActive || itsDestroyed) return;
			activeSelf = theActive;
			foreach (Component theComponent in new List<Component>(itsComponents))
			{
				if (theActive)
				{
					PlayerLoop.Wake(theComponent);
				}
				else if (theComponent is MonoBehaviour theBehaviour && theBehaviour.enabled)
				{
					PlayerLoop.StopCoroutines(theBehaviour);
					PlayerLoop.SendMessage(theBehaviour, "OnDisable");
				}
			}
		}

		public static GameObject Find(string theName)
		{
			return PlayerLoop.itsObjects.Find(theObject => theObject.activeSelf && theObject.name == theName);
		}
	}
}
