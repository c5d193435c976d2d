using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a new engine, new settings and an empty data folder, and reads what the
/// program logs.
/// </summary>
public abstract class StageTest : IDisposable
{
	readonly TextWriter itsConsole = Console.Out;
	readonly StringWriter itsLog = new StringWriter();
	protected readonly string itsDataPath = Path.Combine(Path.GetTempPath(), "tt-tests-" + Guid.NewGuid().ToString("N"));

	protected StageTest()
	{
		Environment.SetEnvironmentVariable("STANDIN_PERSISTENT_DATA_PATH", itsDataPath);
		PlayerLoop.Reset();
		Console.SetOut(itsLog);
	}

	public void Dispose()
	{
		PlayerLoop.Reset();
		Console.SetOut(itsConsole);
		if (Directory.Exists(itsDataPath)) Directory.Delete(itsDataPath, true);
	}

	protected string Log => itsLog.ToString();

	protected static TTDisplayManager Manager => KGFAccessor.GetObject<TTDisplayManager>();

	protected static Camera ExternalCamera => Manager.itsExternalDisplayCamera;

	protected static string Toasts => string.Join(" | ", KGFAccessor.GetObject<TTGuiMessageSystem>().itsMessages);

	// As the host does: the start object, then the first frame.
	protected static void Start()
	{
		new GameObject("TTController").AddComponent<TTController>();
		PlayerLoop.Frame();
	}

	protected static int[] BoundIndexes() => Manager.GetDisplayBindings().ConvertAll(theBinding => theBinding.DisplayIndex).ToArray();

	// Starts with a monitor in slot 1 pinned, and runs until it is bound and set up.
	protected static void StartPinned(int theWidth = 1920, int theHeight = 1080, uint theID = 11)
	{
		Display.PlugMonitor(1, theWidth, theHeight, theID);
		Start();
		Manager.SetExternalDisplayPin(1);
		PlayerLoop.Run(0.1f);
	}
}
