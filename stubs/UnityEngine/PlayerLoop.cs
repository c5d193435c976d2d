// Stand-in for the Unity engine's player loop. Stand-in-only calls: Frame() runs one frame of
// simulated time (fixed step), Run(seconds) runs frames for that long, Quit() ends the program
// (OnDestroy on every object, PlayerPrefs saved) and Reset() returns the engine to a new start.
// Messages are found by name on the class or its bases, private or not, as the engine does.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		public const float Step = 0.02f;

		sealed class Task
		{
			public MonoBehaviour itsOwner;
			public IEnumerator itsRoutine;
			public string itsMethodName;
			public int itsFrame;
			public float itsTime;
		}

		internal static readonly List<GameObject> itsObjects = new List<GameObject>();
		static readonly List<Task> itsTasks = new List<Task>();
		static int itsFrameCount;

		/// <summary>
		/// Only Start, Update, due coroutines and Invoke calls run here. Unity also sends
		/// FixedUpdate, LateUpdate and its other per-frame messages.
		/// </summary>
		public static void Frame()
		{
			itsFrameCount++;
			Time.deltaTime = Step;
			Time.time = itsFrameCount * Step;

			List<MonoBehaviour> theBehaviours = new List<MonoBehaviour>();
			foreach (GameObject theObject in itsObjects.ToArray())
			{
				foreach (Component theComponent in theObject.itsComponents)
				{
					if (theComponent is MonoBehaviour theBehaviour && theBehaviour.itsAwoken)
					{
						theBehaviours.Add(theBehaviour);
					}
				}
			}
			foreach (MonoBehaviour theBehaviour in theBehaviours)
			{
				if (!theBehaviour.itsStarted && IsRunning(theBehaviour))
				{
					theBehaviour.itsStarted = true;
					SendMessage(theBehaviour, "Start");
				}
			}
			foreach (MonoBehaviour theBehaviour in theBehaviours)
			{
				if (IsRunning(theBehaviour)) SendMessage(theBehaviour, "Update");
			}
			foreach (Task theTask in itsTasks.FindAll(IsDue))
			{
				if (!itsTasks.Remove(theTask) || theTask.itsOwner.itsDestroyed) continue;
				if (theTask.itsRoutine != null)
				{
					Resume(theTask);
				}
				else
				{
					SendMessage(theTask.itsOwner, theTask.itsMethodName);
				}
			}
		}

		public static void Run(float theSeconds)
		{
			for (int theFrame = Mathf.RoundToInt(theSeconds / Step); theFrame > 0; theFrame--)
			{
				Frame();
			}
		}

		/// <summary>
		/// Only OnDestroy is sent here, whereas Unity, when quitting, first sends OnApplicationQuit
		/// and OnDisable to each script.
		/// </summary>
		public static void Quit()
		{
			foreach (GameObject theObject in itsObjects.ToArray())
			{
				foreach (Component theComponent in theObject.itsComponents.ToArray())
				{
					if (theComponent is MonoBehaviour theBehaviour && theBehaviour.itsAwoken)
					{
						SendMessage(theBehaviour, "OnDestroy");
					}
				}
			}
			foreach (GameObject theObject in itsObjects)
			{
				theObject.itsDestroyed = true;
				theObject.itsComponents.ForEach(theComponent => theComponent.itsDestroyed = true);
			}
			itsObjects.Clear();
			itsTasks.Clear();
			PlayerPrefs.Save();
		}

		public static void Reset()
		{
			Quit();
			itsFrameCount = 0;
			Time.time = 0f;
			Display.Reset();
			Application.SetPlatform(null);
			PlayerPrefs.Reload();
		}

		static bool IsRunning(MonoBehaviour theBehaviour)
		{
			return !theBehaviour.itsDestroyed && theBehaviour.enabled && theBehaviour.gameObject.activeSelf;
		}

		static bool IsDue(Task theTask)
		{
			return itsFrameCount >= theTask.itsFrame && Time.time + 0.0001f >= theTask.itsTime;
		}

		internal static void Schedule(MonoBehaviour theOwner, IEnumerator theRoutine, string theMethodName, float theDelay)
		{
			Task theTask = new Task { itsOwner = theOwner, itsRoutine = theRoutine, itsMethodName = theMethodName };
			if (theRoutine != null)
			{
				// The engine runs a new coroutine at once, up to its first yield.
				Resume(theTask);
				return;
			}
			theTask.itsFrame = itsFrameCount + 1;
			theTask.itsTime = Time.time + theDelay;
			itsTasks.Add(theTask);
		}

		static void Resume(Task theTask)
		{
			if (!theTask.itsRoutine.MoveNext()) return;
			theTask.itsFrame = itsFrameCount + 1;
			// Every yielded value other than WaitForSeconds waits one frame here. Unity gives
			// others, such as WaitForEndOfFrame, their own timing.
			theTask.itsTime = theTask.itsRoutine.Current is WaitForSeconds theWait ? Time.time + theWait.itsSeconds : 0f;
			itsTasks.Add(theTask);
		}

		internal static void StopCoroutines(MonoBehaviour theOwner)
		{
			itsTasks.RemoveAll(theTask => theTask.itsOwner == theOwner && theTask.itsRoutine != null);
		}

		internal static void Wake(Component theComponent)
		{
			if (!(theComponent is MonoBehaviour theBehaviour)) return;
			if (!theBehaviour.itsAwoken)
			{
				theBehaviour.itsAwoken = true;
				SendMessage(theBehaviour, "Awake");
			}
			if (theBehaviour.enabled && theBehaviour.gameObject.activeSelf)
			{
				SendMessage(theBehaviour, "OnEnable");
			}
		}

		internal static void SendMessage(MonoBehaviour theBehaviour, string theMethodName)
		{
			for (System.Type theType = theBehaviour.GetType(); theType != null; theType = theType.BaseType)
			{
				MethodInfo theMethod = theType.GetMethod(theMethodName,
					BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
					null, System.Type.EmptyTypes, null);
				if (theMethod == null) continue;
				try
				{
					theMethod.Invoke(theBehaviour, null);
				}
				catch (TargetInvocationException theException)
				{
					// The engine logs an exception thrown by a message and goes on with the frame.
					Debug.LogError(theException.InnerException);
				}
				return;
			}
		}
	}
}
