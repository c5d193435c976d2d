// Stand-in for the Unity engine's MonoBehaviour: coroutines (yield return null, WaitForSeconds)
// and Invoke by method name, both run by the stand-in's PlayerLoop.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool itsAwoken;
		internal bool itsStarted;

		public void StartCoroutine(IEnumerator theRoutine)
		{
			PlayerLoop.Schedule(this, theRoutine, null, 0f);
		}

		public void Invoke(string theMethodName, float theDelay)
		{
			PlayerLoop.Schedule(this, null, theMethodName, theDelay);
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float itsSeconds;

		public WaitForSeconds(float theSeconds)
		{
			itsSeconds = theSeconds;
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}
}
