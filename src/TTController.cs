using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The start: builds the scene, registers the services, initializes every IInitializable, starts
/// reading the data and ticks every ITickable each frame.
/// </summary>
public class TTController : KGFObject
{
	TTFileIO itsFileIO;

	protected override void KGFAwake()
	{
		base.KGFAwake();

		// As a scene load does: every object is made inactive with its inspector fields set, then
		// all are activated in order, so each Awake sees its fields.
		List<GameObject> theObjects = new List<GameObject>();
		itsFileIO = CreateObject<TTFileIO>("TTFileIO", theObjects);
		CreateObject<TTDataStore>("TTDataStore", theObjects);
		CreateObject<TTData>("TTData", theObjects);

		TTSceneGraph theSceneGraph = CreateObject<TTSceneGraph>("TTSceneGraph", theObjects);
		theSceneGraph.itsViewportCamera = theSceneGraph.gameObject.AddComponent<Camera>();
		TTNetworkClient theNetworkClient = CreateObject<TTNetworkClient>("TTNetworkClient", theObjects);

		TTDisplayManager theDisplayManager = CreateObject<TTDisplayManager>("TTDisplayManager", theObjects);
		theDisplayManager.itsExternalDisplayCamera = CreateObject<Camera>("ExternalDisplayCamera", theObjects);
		theDisplayManager.itsFileIO = itsFileIO;

		CreateObject<TTGuiMessageSystem>("TTGuiMessageSystem", theObjects);
		TTGuiMenuManager theMenuManager = CreateObject<TTGuiMenuManager>("TTGuiMenuManager", theObjects);
		theMenuManager.itsMenuCaptureSettings = new GameObject("CaptureSettingsMenu");
		theMenuManager.itsMenuCaptureSettings.SetActive(false);
		TTVideoRecorderAVPro theRecorder = CreateObject<TTVideoRecorderAVPro>("TTVideoRecorderAVPro", theObjects);

		TTGuiButton theHeader = CreateObject<TTGuiButton>("ButtonHeader", theObjects);
		TTGuiButton[] theCodecButtons = new TTGuiButton[6];
		string[] theCodecNames = { "H264", "HEVC", "Hap", "Animation", "ProRes422", "ProRes4444" };
		for (int i = 0; i < theCodecButtons.Length; i++)
		{
			theCodecButtons[i] = CreateObject<TTGuiButton>("Button" + theCodecNames[i], theObjects);
			theCodecButtons[i].itsIsToggleButton = true;
		}
		TTGuiVideoCodecController thePanel = CreateObject<TTGuiVideoCodecController>("VideoCodecPanel", theObjects);
		thePanel.itsButtonHeader = theHeader;
		thePanel.itsButton_H264 = theCodecButtons[0];
		thePanel.itsButton_HEVC = theCodecButtons[1];
		thePanel.itsButton_Hap = theCodecButtons[2];
		thePanel.itsButton_Animation = theCodecButtons[3];
		thePanel.itsButton_ProRes422 = theCodecButtons[4];
		thePanel.itsButton_ProRes4444 = theCodecButtons[5];
		// The engine's serializer sets a private [SerializeField] field by its name.
		typeof(TTGuiVideoCodecController).GetField("itsAvProManager", BindingFlags.Instance | BindingFlags.NonPublic)
			.SetValue(thePanel, theRecorder);

		Locator.Register<ISceneGraphCameraManager>(theSceneGraph);
		Locator.Register<IViewportManager>(theSceneGraph);
		Locator.Register<INetwork>(theNetworkClient);

		foreach (GameObject theObject in theObjects)
		{
			theObject.SetActive(true);
		}
	}

	static T CreateObject<T>(string theName, List<GameObject> theObjects) where T : Component, new()
	{
		GameObject theObject = new GameObject(theName);
		theObject.SetActive(false);
		theObjects.Add(theObject);
		return theObject.AddComponent<T>();
	}

	void Start()
	{
		foreach (IInitializable theInitializable in KGFAccessor.GetObjects<IInitializable>())
		{
			theInitializable.Initialize();
		}
		itsFileIO.StartReadingAllData();
	}

	void Update()
	{
		foreach (ITickable theTickable in KGFAccessor.GetObjects<ITickable>())
		{
			theTickable.UpdateMethod();
		}
	}

	/// <summary>
	/// Sets the main window to the main display's size.
	/// </summary>
	public void AdaptScreenSettings()
	{
		Screen.SetResolution(Display.main.systemWidth, Display.main.systemHeight, Screen.fullScreen);
	}
}
