// Stand-in for small Unity engine types: Debug (to standard output), Vector2, Mathf,
// SystemLanguage and the inspector attributes.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object theMessage) => Console.WriteLine(theMessage);
		public static void LogWarning(object theMessage) => Console.WriteLine("Warning: " + theMessage);
		public static void LogError(object theMessage) => Console.WriteLine("Error: " + theMessage);
	}

	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float theX, float theY)
		{
			x = theX;
			y = theY;
		}
	}

	public static class Mathf
	{
		public static int RoundToInt(float theValue) => (int)Math.Round(theValue);
	}

	public enum SystemLanguage { English, German, French, Spanish, Japanese }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HeaderAttribute : Attribute
	{
		public readonly string header;

		public HeaderAttribute(string theHeader)
		{
			header = theHeader;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class FormerlySerializedAsAttribute : Attribute
	{
		public readonly string oldName;

		public FormerlySerializedAsAttribute(string theOldName)
		{
			oldName = theOldName;
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
	}

	public interface IPointerUpHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}
}

// The engine's UI namespace; the display manager imports it but uses none of its types.
namespace UnityEngine.UI
{
}
