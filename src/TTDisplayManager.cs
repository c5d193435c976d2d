using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using Tagtool.LWRPRendering;

/// <summary>
/// Orchestrates external display management for stage performances.
/// Delegates to specialized services for detection, camera management, and platform APIs.
/// </summary>
public class TTDisplayManager : KGFObject, IInitializable, IDisplayManager, ITickable
{
    // Properties
    public bool HasDisplayConnected => itsDisplayBindings.Count > 0;

    [Header("Display Components")]
    public Camera itsExternalDisplayCamera;

    [Header("Dependencies")]
    public TTFileIO itsFileIO;

    // Services
    private DisplayDetectionService _detectionService;
    private ExternalDisplayCameraManager _cameraManager;
    private DisplayHandlingService _displayHandler;

    // Dependencies via Locator
    private ISceneGraphCameraManager itsSceneGraphCameraManager;
    private IViewportManager itsViewportManager;
    private TTSceneGraph itsSceneGraph;
    private TTNetworkClient itsNetworkClient;
    private TTDataStore itsDataStore;
    private TTData itsData;
    private INetwork itsNetwork;

    // State
    private List<DisplayBinding> itsDisplayBindings = new List<DisplayBinding>();
    private DisplayBinding pendingStartupBinding;
    private bool itsReactToDisplayChanges;
    private bool itsCurrentDemoMode;
    private bool itsInitialized;
    // True only while HandleStartUpDisplays's retry loop is active.
    // Suppresses per-hotplug ShowDisplayToast so a single startup activation
    // shows one "External Display Active" toast — not one per
    // Display.onDisplaysUpdated callback, which can fire several times as the
    // OS settles.
    private bool itsStartupActivationInProgress;

    private bool _isUpdatingCanvasResolution;

    // Fires once the manager has been initialized.
    public StickyAction OnInitialized = new StickyAction();

    #region DllImport Wrappers

    /// <summary>
    /// Native lookup of the CG display ID for a Unity screen index. A result of 0 is treated as no
    /// match.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("DisplayWindowControl",
        EntryPoint = "TTGetCGDisplayIDForScreen")]
    private static extern uint TTGetCGDisplayIDForScreen(int unityIndex);

    #endregion

    // Lifecycle
    protected override void KGFAwake()
    {
        base.KGFAwake();

        // Initialize services
        _detectionService = new DisplayDetectionService();
        _cameraManager = new ExternalDisplayCameraManager();
        _displayHandler = DisplayHandlerFactory.CreateHandler();

        // Subscribe to detection events
        _detectionService.OnDisplayConnected += HandleHotplugConnected;
        _detectionService.OnDisplayDisconnected += HandleDisplayDisconnected;

        // Install OS-level display change hook
        _displayHandler.InstallDisplayChangeHook(OnNativeDisplayChange);

        itsFileIO.EventFinishedReadingAllData += HandleFinishReadingAllData;

        // The camera stays disabled here. ExternalDisplayCameraManager takes it over once a
        // display binds.
        itsExternalDisplayCamera.enabled = false;

        // Apply the same URP optimizations as the main camera before any
        // rendering reaches the external display.
        _cameraManager.ApplyUrpFeatureStripping(itsExternalDisplayCamera);

        // Disable the camera blit pass for the external display camera.
        DisplayBlitRenderFeature.SetCameraBlitEnabled(itsExternalDisplayCamera, false);

        // Point the external camera at the manager-owned RT each time
        // RenderTextureManager publishes a new one.
        RenderTextureManager.OnOpaqueTextureCreated += HandleMacOpaqueTextureCreated;

        // Apply immediately in case RT already exists (e.g. enabled after startup)
        ApplyMacCameraTarget();
    }

    public void Initialize()
    {
        // Register this DisplayManager implementation with the Locator
        Locator.Register<IDisplayManager>(this);

        // Resolve dependencies via Locator
        itsSceneGraphCameraManager = Locator.Resolve<ISceneGraphCameraManager>();
        itsViewportManager = Locator.Resolve<IViewportManager>();
        itsSceneGraph = KGFAccessor.GetObject<TTSceneGraph>();
        itsNetworkClient = KGFAccessor.GetObject<TTNetworkClient>();
        itsDataStore = KGFAccessor.GetObject<TTDataStore>();
        itsData = KGFAccessor.GetObject<TTData>();
        itsNetwork = Locator.Resolve<INetwork>();

        TTGlobals.Display.Subscribe(HandleSettingChanged);
        TTGlobals.Graphics.Subscribe(HandleSettingChanged, TTSetting.CanvasResolution, TTSetting.CanvasResolutionAuto);

        // Subscribe to events
        itsNetworkClient.EventJoinedSession += HandleEventJoinedSession;
        itsViewportManager.OnViewportDestroy += HandleViewportDestroyed;
        itsViewportManager.OnViewportCreated += HandleViewportCreated;
    }

    void Start()
    {
        // Query demo mode at startup (workaround for missing DemoMode event)
        itsCurrentDemoMode = TTGlobals.GetSetting(TTSetting.DemoMode, false);

        StartCoroutine(HandleStartUpDisplays());
    }

    // Effective external display mode: a stored mode of 0 (Auto) is treated
    // as Off (-1) on platforms that are not single-external-display
    // platforms. All other values pass through unchanged.
    private int GetEffectiveExternalDisplayMode()
    {
        int mode = TTGlobals.GetSettingExternalDisplayMode();
        if (mode == 0
            && !DisplayPlatformCapabilities.IsSingleExternalDisplayPlatform)
        {
            // Auto falls back to Off on platforms that are not single-external-display platforms.
            return -1;
        }
        return mode;
    }

    /// <summary>
    /// Whether the user-picked-Off path releases the physical display to the OS.
    /// </summary>
    private static bool UserOffShouldReleaseDisplayToOS() => false;

    private IEnumerator HandleStartUpDisplays()
    {
        // Let displays settle before attempting activation
        yield return new WaitForSeconds(3f);

        // Check if we're in demo mode
        if (itsCurrentDemoMode)
        {
            // In demo mode startup binds nothing. Displays are picked up later by
            // ActivatePhysicallyConnectedDisplays when demo mode is turned off.
            yield break;
        }

        int mode = GetEffectiveExternalDisplayMode();
        if (mode == -1)
        {
            yield break;  // External display disabled
        }

        // Resolve the user's pinned display. If an identity is present, match it
        // against the live enumeration to recover the current Unity index; this
        // ensures two identical monitors don't shuffle on reboot.
        int resolvedIndex = ResolvePinnedDisplayIndex(mode);
        // At this point mode is not -1, so -1 can only come from a stored identity that matched no
        // connected display.
        if (resolvedIndex < 0)
        {
            Debug.Log("[TTDisplayManager] Startup: persisted display identity not currently connected; starting in Off");
            yield break;
        }
        // Writes the resolved index back so the picker and later mode checks agree with the
        // display that was actually found. If mode 2 was stored but the identity now sits at index
        // 1, the setting becomes 1. Without a stored identity resolvedIndex equals mode, so
        // nothing is written. Auto (0) is never rewritten.
        if (resolvedIndex > 0 && resolvedIndex != mode)
        {
            Debug.Log($"[TTDisplayManager] Startup: identity resolved to display {resolvedIndex}; syncing persisted ExternalDisplayMode from {mode}");
            TTGlobals.SetSettingExternalDisplayMode(resolvedIndex);
            mode = resolvedIndex;
        }

        // Retry for up to ~5s to cover the startup race between boot and
        // Unity's display registration: Display.displays[k] may not be
        // populated right away, so keep probing until the display is up.
        itsStartupActivationInProgress = true;
        const float OverallTimeoutSeconds = 5.0f;
        const float RetryIntervalSeconds = 0.25f;
        float elapsed = 0f;
        // At most 5 / 0.25 = 20 attempts. elapsed counts only the waits, so the real wall time
        // runs a little longer.
        while (elapsed < OverallTimeoutSeconds)
        {
            // Re-scan for hotplug first - OS may have sent an update that
            // outran the normal hotplug path.
            _detectionService.PollDisplays();

            // If the detection-service hotplug path already populated our
            // binding, we're done.
            if ((resolvedIndex > 0 && HasDisplayBindingForIndex(resolvedIndex)) ||
                (resolvedIndex == 0 && itsDisplayBindings.Count > 0))
            {
                Debug.Log($"[TTDisplayManager] Startup: display {resolvedIndex} bound via hotplug chain after {elapsed:F2}s retry");
                itsStartupActivationInProgress = false;
                yield break;
            }

            // Reaching here means no binding exists yet. The loop tries to activate directly from
            // the detection cache instead of waiting for a hotplug callback.
            int target = -1;
            if (resolvedIndex > 0 && _detectionService.IsDisplayActive(resolvedIndex))
            {
                target = resolvedIndex;
            }
            else if (resolvedIndex == 0)
            {
                // Auto mode: pick the first active external
                // display (index 1..n).
                for (int i = 1; i < Display.displays.Length; i++)
                {
                    if (_detectionService.IsDisplayActive(i))
                    {
                        target = i;
                        break;
                    }
                }
            }

            // The bounds check guards against Display.displays shrinking between the active check
            // and the array access.
            if (target > 0 && target < Display.displays.Length)
            {
                Debug.Log($"[TTDisplayManager] Startup: activating display {target} from detection-service cache after {elapsed:F2}s retry");
                HandleDisplayConnected(Display.displays[target]);
                // HandleDisplayConnected can return without binding, for example while data is
                // still loading and the display is only queued as pending. In that case the loop
                // keeps retrying.
                if (HasDisplayBindingForIndex(target))
                {
                    itsStartupActivationInProgress = false;
                    yield break;
                }
            }

            yield return new WaitForSeconds(RetryIntervalSeconds);
            elapsed += RetryIntervalSeconds;
        }

        // Clearing the flag here lets later hotplugs show their connect toast again.
        itsStartupActivationInProgress = false;

        Debug.LogWarning($"[TTDisplayManager] Startup: pinned display {resolvedIndex} did not become available within {OverallTimeoutSeconds:F0}s — Unity's Display.displays did not populate this slot during the retry window. Picker will show the persisted setting; user must re-pick to activate.");
    }

    /// <summary>
    /// True if a DisplayBinding exists for the specified Unity display index.
    /// Used by the startup retry loop to detect when the hotplug path has
    /// already activated the display to avoid duplicate activation.
    /// </summary>
    private bool HasDisplayBindingForIndex(int displayIndex)
    {
        for (int i = 0; i < itsDisplayBindings.Count; i++)
        {
            if (itsDisplayBindings[i].DisplayIndex == displayIndex)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the current Unity index for the display the user pinned with
    /// <paramref name="persistedMode"/>. Without a stored display identity the
    /// mode passes through unchanged. Otherwise the stored identity is matched
    /// against the connected displays and the matching Unity index is returned,
    /// else -1 meaning "not available, start in Off".
    /// </summary>
    private int ResolvePinnedDisplayIndex(int persistedMode)
    {
        string stored = TTGlobals.GetSettingExternalDisplayIdentity();
        if (string.IsNullOrEmpty(stored))
        {
            // No stored identity, so there's nothing to match against.
            return persistedMode;
        }

        var identities = _displayHandler.EnumerateConnectedDisplayIdentities();
        for (int i = 0; i < identities.Count; i++)
        {
            var identity = identities[i];
            if (identity == null) continue;
            if (identity.DeviceId != stored) continue;

            // displays[0] is always the primary; index 1..n are the external candidates.
            int unityIndex = i + 1;
            Debug.Log($"[TTDisplayManager] Startup: matched stored identity '{stored}' → Unity display index {unityIndex}");
            return unityIndex;
        }

        return -1;
    }

    /// <summary>
    /// UI entry point for picking the external display.
    /// Persists both the explicit Unity index AND the display's stable identity.
    /// 0 = Auto, -1 = Off. Positive values are concrete Unity display indexes.
    /// </summary>
    public void SetExternalDisplayPin(int unityDisplayIndex)
    {
        TTGlobals.SetSettingExternalDisplayMode(unityDisplayIndex);
        if (unityDisplayIndex > 0)
        {
            // With no native identity an empty string is stored, so on startup
            // ResolvePinnedDisplayIndex passes the stored mode through unchanged.
            var ident = _displayHandler.GetNativeIdentityForUnityIndex(unityDisplayIndex);
            TTGlobals.SetSettingExternalDisplayIdentity(ident?.DeviceId ?? "");
        }
        else
        {
            // Auto and Off carry no identity, so any previous identity is cleared.
            TTGlobals.SetSettingExternalDisplayIdentity("");
        }
    }

    void OnDestroy()
    {
        // The event is static, so it must be unsubscribed or it would keep calling into this
        // destroyed object.
        RenderTextureManager.OnOpaqueTextureCreated -= HandleMacOpaqueTextureCreated;

        DisposeMacPresenter();

        // Cleanup services
        _displayHandler?.Shutdown();

        if (_detectionService != null)
        {
            _detectionService.OnDisplayConnected -= HandleHotplugConnected;
            _detectionService.OnDisplayDisconnected -= HandleDisplayDisconnected;
        }

        TTGlobals.Display.Unsubscribe(HandleSettingChanged);
        TTGlobals.Graphics.Unsubscribe(HandleSettingChanged);

        if (itsNetworkClient != null)
        {
            itsNetworkClient.EventJoinedSession -= HandleEventJoinedSession;
        }

        if (itsViewportManager != null)
        {
            itsViewportManager.OnViewportDestroy -= HandleViewportDestroyed;
            itsViewportManager.OnViewportCreated -= HandleViewportCreated;
        }
    }

    // Update Methods
    public void UpdateMethod()
    {
        // Nothing polls or presents until all data has been read.
        if (!itsInitialized) { return; }

        _detectionService.PollDisplays();
        UpdateCameraStates();
        _macPresenter?.PresentFrame();
    }

    private void OnNativeDisplayChange()
    {
        // OS notifications that arrive before initialization are ignored. The startup coroutine
        // and UpdateMethod cover that period.
        if (!itsInitialized) { return; }

        // Idempotent re-scan.
        _detectionService.PollDisplays();

        // Diagnostic: dump Unity's Display.displays[] array each time the OS
        // notifies us.
        for (int i = 0; i < Display.displays.Length; i++)
        {
            var d = Display.displays[i];
            Debug.Log($"[TTDisplayDiag] OnNativeDisplayChange slot[{i}]: sys={d.systemWidth}x{d.systemHeight}, render={d.renderingWidth}x{d.renderingHeight}, active={(d.systemWidth > 0 && d.systemHeight > 0)}");
        }

        // A bound display whose window has migrated off the external display
        // (onto the primary) is treated as disconnected.
        int migratedOff = 0;
        if (itsDisplayBindings.Count > 0)
        {
            // Iterates over a copy because HandleDisplayDisconnected removes bindings from
            // itsDisplayBindings.
            foreach (DisplayBinding binding in new List<DisplayBinding>(itsDisplayBindings))
            {
                if (_displayHandler.HasHwndMigratedOffExternal(binding.DisplayIndex))
                {
                    migratedOff++;
                    Debug.LogWarning($"[TTDisplayDiag] OnNativeDisplayChange: HWND for display {binding.DisplayIndex} migrated off external (onto primary); treating as disconnect");
                    HandleDisplayDisconnected(binding.Display);
                }
            }
        }

        Debug.Log($"[TTDisplayDiag] OnNativeDisplayChange: arrayLen={Display.displays.Length}, bindings={itsDisplayBindings.Count}, migratedOff={migratedOff}");
    }

    private void UpdateCameraStates()
    {
        bool shouldBeActive = HasDisplayConnected && !itsCurrentDemoMode;

        // The setter is called only on a change, not every frame.
        if (shouldBeActive != itsSceneGraphCameraManager.ViewportCameraActive())
        {
            itsSceneGraphCameraManager.SetViewportCameraActive(shouldBeActive);
        }
    }

    private bool IsExternalTargetDisplayValid()
    {
        int displayIndex = itsExternalDisplayCamera.targetDisplay;

        // External display should be 1+
        if (displayIndex <= 0 || displayIndex >= Display.displays.Length)
        {
            return false;
        }

        // Valid for rendering when systemWidth/Height > 0.
        Display display = Display.displays[displayIndex];
        // A slot with a zero system size is not an active display.
        return display.systemWidth > 0 && display.systemHeight > 0;
    }

    // Handle Listeners
    private void HandleHotplugConnected(Display display)
    {
        int newIndex = System.Array.IndexOf(Display.displays, display);

        // Diagnostic snapshot at the moment of detection.
        Debug.Log($"[TTDisplayDiag] HandleHotplugConnected: index={newIndex}, renderRes={display.renderingWidth}x{display.renderingHeight}, sysRes={display.systemWidth}x{display.systemHeight}, initialized={itsInitialized}, startupRetry={itsStartupActivationInProgress}, arrayLen={Display.displays.Length}");

        // No connect toast before data is read, during the startup retry, or for the primary (0)
        // or an unknown (-1) index.
        if (itsInitialized && !itsStartupActivationInProgress && newIndex > 0)
        {
            ShowDisplayToast("MSG_ExternalDisplayConnected", newIndex,
                display.renderingWidth, display.renderingHeight);
        }

        EventNumberOfDisplaysChanged?.Invoke();

        HandleDisplayConnected(display);
    }

    private void ShowDisplayToast(string locKeyName, int displayIndex, int width, int height)
    {
        var handle = UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase
            .GetLocalizedStringAsync(
                (UnityEngine.Localization.Tables.TableReference)"General Localization Table",
                (UnityEngine.Localization.Tables.TableEntryReference)locKeyName);

        // The localized string may already be cached. Otherwise the toast is posted when the async
        // lookup completes.
        if (handle.IsDone)
        {
            PostDisplayToast(handle.Result, displayIndex, width, height);
        }
        else
        {
            handle.Completed += h => PostDisplayToast(h.Result, displayIndex, width, height);
        }
    }

    private static void PostDisplayToast(string format, int displayIndex, int width, int height)
    {
        // A missing or blank localized string means no toast at all. The format uses {0} for the
        // index, {1} for the width and {2} for the height.
        if (string.IsNullOrWhiteSpace(format)) return;

        var message = new TTGuiMessage
        {
            itsMessage = string.Format(format, displayIndex, width, height),
            itsSkipLocalization = true
        };
        TTGuiMessageSystem.AddMessageStatic(message, false, "");
    }

    private void HandleDisplayConnected(Display display)
    {
        // ========== CONTENT-STAGE DISPLAY ASSIGNMENT ==========
        // Binds the external display used for the content stage; in demo mode
        // the display is released instead.

        int displayIndex = System.Array.IndexOf(Display.displays, display);

        // Demo mode: Don't create binding or activate Unity window, but release Unity-owned refresh-locked targets.
        if (itsCurrentDemoMode)
        {
            if (displayIndex > 0)
            {
                _displayHandler.ReleaseDisplay(displayIndex);
            }
            Debug.Log("[TTDisplayManager] Display connected in demo mode - hiding Unity window for iOS mirroring");
            return;
        }

        // -1 means the Display object is no longer in Display.displays.
        if (displayIndex == -1)
        {
            Debug.LogError("[TTDisplayManager] Connected display not found in Display.displays array");
            return;
        }

        // Content-stage rendering always uses an external display, never the main
        // display itself.
        if (displayIndex == 0)
        {
            Debug.LogError("[TTDisplayManager] Refusing to bind external output to display 0 (main display)");
            return;
        }

        int externalDisplayMode = GetEffectiveExternalDisplayMode();
        if (externalDisplayMode == -1)
        {
            Debug.Log($"[TTDisplayManager] Display {displayIndex} connected but external display output is off");
            return;
        }

        // In a pinned mode (>0) only that exact index binds. Auto (0) accepts any external index.
        if (externalDisplayMode > 0 && displayIndex != externalDisplayMode)
        {
            Debug.Log($"[TTDisplayManager] Display {displayIndex} connected but display {externalDisplayMode} is selected");
            return;
        }

        if (!itsReactToDisplayChanges)
        {
            // Queue the first matching startup display and process it once all data has been read.
            Debug.LogWarning("[TTDisplayManager] Display connected but manager not ready to react yet - storing as pending");

            // Only the first matching display is kept. Later ones seen before data finishes
            // loading are dropped, and ActivatePhysicallyConnectedDisplays or a later hotplug has
            // to pick them up.
            if (displayIndex > 0 && pendingStartupBinding == null)
            {
                pendingStartupBinding = new DisplayBinding
                {
                    DisplayIndex = displayIndex,
                    Display = Display.displays[displayIndex],
                    DisplayID = null,
                    Viewport = null
                };
            }

            return;
        }

        // Refresh display reference
        display = Display.displays[displayIndex];
        Debug.Log($"[TTDisplayManager] Display connected: {display.renderingWidth}x{display.renderingHeight}");

        // Per-platform display configuration
        _displayHandler.ConfigureDisplay(displayIndex, display.renderingWidth, display.renderingHeight);

        // Check if we already have a binding for this display (reconnection)
        DisplayBinding existingBinding = null;
        foreach (var binding in itsDisplayBindings)
        {
            if (binding.DisplayIndex == displayIndex)
            {
                existingBinding = binding;
                break;
            }
        }

        if (existingBinding != null)
        {
            Debug.Log($"[TTDisplayManager] Display {displayIndex} reconnected - updating existing binding");

            // On a reconnect the existing DisplayID and Viewport are kept, and only the Display
            // reference and size are refreshed.
            existingBinding.Display = display;
            existingBinding.Width = display.renderingWidth;
            existingBinding.Height = display.renderingHeight;

            // Activate the external surface before retargeting the camera.
            display.Activate();
            _displayHandler.NotifyDisplayActivated(displayIndex);
            _displayHandler.EnsureMainWindowHasChrome();
            itsExternalDisplayCamera.targetDisplay = displayIndex;
            UpdateCanvasResolution();

            // Create the Mac presenter for this display. Safe to call
            // repeatedly for the same display (early returns if already alive).
            EnsureMacPresenterForDisplay(displayIndex);
            // Push the manager-owned target to the camera.
            ApplyMacCameraTarget();

            // Complete camera setup on the next frame
            StartCoroutine(CompleteDisplaySetup(existingBinding));

            return;
        }

        // New display connection - create binding
        display.Activate();
        _displayHandler.NotifyDisplayActivated(displayIndex);
        _displayHandler.EnsureMainWindowHasChrome();

        DisplayBinding newBinding = new DisplayBinding
        {
            Display = display,
            DisplayIndex = displayIndex,
            DisplayID = System.Guid.NewGuid().ToString(),
            Viewport = itsViewportManager.GetMainViewport(),
            Width = display.renderingWidth,
            Height = display.renderingHeight
        };

        itsDisplayBindings.Add(newBinding);

        itsExternalDisplayCamera.targetDisplay = displayIndex;
        UpdateCanvasResolution();

        // See reconnection path for rationale.
        EnsureMacPresenterForDisplay(displayIndex);
        ApplyMacCameraTarget();

        EventDisplayAdded?.Invoke(newBinding);
        EventNumberOfDisplaysChanged?.Invoke();

        // Configure External Display Camera to render what it sees to the new display
        StartCoroutine(CompleteDisplaySetup(newBinding));

        Debug.Log($"[TTDisplayManager] Display binding created. Total displays: {itsDisplayBindings.Count}");
    }

    private void HandleDisplayDisconnected(Display display)
    {
        int displayIndex = System.Array.IndexOf(Display.displays, display);

        // Snapshot of what Unity thinks and what TT thinks at the moment we're
        // told the display is going away.
        Debug.Log($"[TTDisplayDiag] HandleDisplayDisconnected: display.ref.indexInArray={displayIndex}, camera.targetDisplay={itsExternalDisplayCamera.targetDisplay}, bindingCount={itsDisplayBindings.Count}, arrayLen={Display.displays.Length}");

        EventNumberOfDisplaysChanged?.Invoke();

        // The lookup is by Display reference, not index, because a departing display may no longer
        // be in Display.displays, where IndexOf gives -1.
        DisplayBinding binding = GetDisplayBindingByDisplay(display);
        if (binding == null)
        {
            Debug.LogWarning("[TTDisplayDiag] Disconnected display has no binding (display ref not found in itsDisplayBindings)");
            return;
        }

        // Release the display before clearing bookkeeping.
        _displayHandler.ReleaseDisplay(binding.DisplayIndex);

        _cameraManager.Release();

        // Tear down the Mac presenter tied to this display.
        DisposeMacPresenter();

        itsDisplayBindings.Remove(binding);

        // Clear display selection on disconnect so it doesn't re-activate on reconnect
        int persistedMode = TTGlobals.GetSettingExternalDisplayMode();
        // The pin is cleared only when it names the lost index. Auto (0) and Off (-1) stay as they
        // are, so Auto still reacts to a later reconnect.
        if (persistedMode > 0 && persistedMode == binding.DisplayIndex)
        {
            TTGlobals.SetSettingExternalDisplayMode(-1);
        }

        UpdateCanvasResolution();

        // Suppresses the disconnect toast before initialization completes. Width and height come
        // from the binding because the departing display may report zero.
        if (itsInitialized)
        {
            ShowDisplayToast("MSG_ExternalDisplayDisconnected", binding.DisplayIndex,
                binding.Width, binding.Height);
        }

        EventDisplayRemoved?.Invoke(binding);
        EventNumberOfDisplaysChanged?.Invoke();

        Debug.Log($"[TTDisplayManager] Display binding removed. Total displays: {itsDisplayBindings.Count}");
    }

    private void SetupExternalCameraForDisplay(DisplayBinding binding)
    {
        if (itsExternalDisplayCamera == null)
        {
            Debug.LogError("[TTDisplayManager] External display camera not assigned in inspector");
            return;
        }

        int displayIndex = binding.DisplayIndex;
        _cameraManager.SetupExternalCamera(itsExternalDisplayCamera, displayIndex);
        Debug.Log($"[TTDisplayManager] External camera configured for display {displayIndex}");
    }

    private IEnumerator CompleteDisplaySetup(DisplayBinding binding)
    {
        // Waits one frame after Activate so the display is live before the camera is configured.
        yield return null;

        // Handle display disconnection that may have occurred during coroutine
        if (!itsDisplayBindings.Contains(binding))
        {
            yield break;
        }

        // Setup camera rendering
        SetupExternalCameraForDisplay(binding);
        KGFAccessor.GetObject<TTController>()?.AdaptScreenSettings();

        _displayHandler.EnsureMainWindowHasChrome();
    }

#region macOS wgpu Blit Presenter

    // Mac presenter for the external display; recreated when the display
    // rebinds.
    private MacExternalDisplayPresenter _macPresenter;

    private void EnsureMacPresenterForDisplay(int displayIndex)
    {
        uint cgID = TTGetCGDisplayIDForScreen(displayIndex);
        // 0 means no native display ID for this Unity index, so no presenter exists and
        // PresentFrame is skipped.
        if (cgID == 0)
        {
            Debug.LogError($"[TTDisplayDiag] EnsureMacPresenterForDisplay: TTGetCGDisplayIDForScreen returned 0 for unityIndex={displayIndex}; presenter not created");
            return;
        }

        // The presenter is reused when it is alive and bound to the same CG display ID. Any other
        // case replaces it.
        if (_macPresenter != null && _macPresenter.IsAlive && _macPresenter.CGDisplayID == cgID)
        {
            return;
        }

        _macPresenter?.Dispose();
        _macPresenter = new MacExternalDisplayPresenter(cgID);
        // A presenter that failed to create is nulled, so UpdateMethod's PresentFrame call is
        // skipped rather than hitting a dead object.
        if (!_macPresenter.IsAlive)
        {
            Debug.LogError($"[TTDisplayDiag] EnsureMacPresenterForDisplay: presenter creation failed for cgID={cgID}");
            _macPresenter = null;
        }
    }

    private void DisposeMacPresenter()
    {
        if (_macPresenter == null) { return; }
        _macPresenter.Dispose();
        _macPresenter = null;
    }

    /// <summary>
    /// Body of <see cref="RenderTextureManager.OnOpaqueTextureCreated"/>.
    /// Fires after every publish so the external camera always points at
    /// the current manager-owned target.
    /// </summary>
    private void HandleMacOpaqueTextureCreated(RenderTexture newRT)
    {
        ApplyMacCameraTarget();
    }

    /// <summary>
    /// Ensures <c>itsExternalDisplayCamera</c> renders into the current
    /// manager-owned draw target.
    /// </summary>
    private void ApplyMacCameraTarget()
    {
        if (itsExternalDisplayCamera == null) { return; }
        RenderTexture rt = RenderTextureManager.CameraTarget;
        if (rt == null) { return; }
        itsExternalDisplayCamera.targetTexture = rt;
    }
#endregion

    public Vector2 GetCanvasResolutionForAutoMode()
    {
        return TTGlobals.CalculateAutoCanvasResolution();
    }

    private void UpdateCanvasResolution()
    {
        // Re-entrancy guard. Writing canvas settings below can raise CanvasResolution change
        // notifications that route back here through HandleSettingChanged. The finally block
        // resets the flag even if a setter throws.
        if (_isUpdatingCanvasResolution)
        {
            return;
        }

        _isUpdatingCanvasResolution = true;
        try
        {
            if (TTGlobals.GetSetting(TTSetting.CanvasResolutionAuto, false))
            {
                Vector2 canvasResolution = GetCanvasResolutionForAutoMode();
                int canvasResolutionHeight = Mathf.RoundToInt(canvasResolution.y);
                // Aspect is width over height, for example 1920 / 1080 ≈ 1.778.
                float canvasAspect = canvasResolution.x / canvasResolution.y;

                TTGlobals.SetSettingCanvasResolution(canvasResolutionHeight);
                TTGlobals.SetSettingCanvasAspect(canvasAspect);
            }
            else
            {
                int canvasResolution = TTGlobals.GetSettingCanvasResolution();
                float canvasAspect = TTGlobals.GetSettingCanvasAspect();

                TTGlobals.SetSettingCanvas(canvasResolution, canvasAspect);
            }
        }
        finally
        {
            _isUpdatingCanvasResolution = false;
        }
    }

    private void HandleSettingChanged(TTSetting setting)
    {
        switch (setting)
        {
            case TTSetting.DemoMode:
                HandleDemoModeChanged();
                break;
            case TTSetting.ExternalDisplayMode:
                HandleExternalDisplayModeChanged();
                break;
            case TTSetting.CanvasResolution:
            case TTSetting.CanvasResolutionAuto:
                UpdateCanvasResolution();
                break;
        }
    }

    private void HandleDemoModeChanged()
    {
        bool demoMode = TTGlobals.GetSetting(TTSetting.DemoMode, false);
        if (itsCurrentDemoMode == demoMode)
        {
            return;
        }

        itsCurrentDemoMode = demoMode;

        if (itsCurrentDemoMode)
        {
            // Remove the presenter and all external display bindings when entering demo mode
            DisposeMacPresenter();
            ReleaseAllDisplayBindings();
        }
        else
        {
            // Leaving demo mode: re-activate any displays that are physically connected
            ActivatePhysicallyConnectedDisplays();
        }

        UpdateCameraStates();
    }

    private void ReleaseAllDisplayBindings(bool releaseDisplayToOS = true)
    {
        // Iterates over a copy because each binding is removed from the list inside the loop.
        foreach (DisplayBinding binding in new List<DisplayBinding>(itsDisplayBindings))
        {
            if (releaseDisplayToOS)
            {
                _displayHandler.ReleaseDisplay(binding.DisplayIndex);
            }

            _cameraManager.Release();
            itsDisplayBindings.Remove(binding);
            EventDisplayRemoved?.Invoke(binding);
            EventNumberOfDisplaysChanged?.Invoke();

            Debug.Log($"[TTDisplayManager] Display binding released (releaseToOS={releaseDisplayToOS}). Total displays: {itsDisplayBindings.Count}");
        }

        // The camera is parked on display 0 only when the display is also released to the OS.
        if (releaseDisplayToOS && itsExternalDisplayCamera != null)
        {
            itsExternalDisplayCamera.enabled = false;
            // 0 is the main display in Unity.
            itsExternalDisplayCamera.targetDisplay = 0;
        }

        UpdateCanvasResolution();
    }

    private void ActivatePhysicallyConnectedDisplays()
    {
        // Re-activate any displays that are physically connected after leaving demo mode.
        // This handles the case where a display was connected during demo mode and thus
        // the detection callback didn't create a binding for it.
        for (int i = 1; i < Display.displays.Length; i++)
        {
            // Only active slots are bound. HandleDisplayConnected still applies the mode filter,
            // so in a pinned mode only the pinned index binds.
            if (_detectionService.IsDisplayActive(i))
            {
                Display display = Display.displays[i];
                Debug.Log($"[TTDisplayManager] Activating display {i} after leaving demo mode");
                HandleDisplayConnected(display);
            }
        }
    }

    private void HandleExternalDisplayModeChanged()
    {
        int newMode = GetEffectiveExternalDisplayMode();
        Debug.Log($"[TTDisplayManager] External display mode changed to: {newMode}");

        DisposeMacPresenter();

        // Release bound displays before tearing down binding refs.
        foreach (DisplayBinding binding in itsDisplayBindings)
        {
            _displayHandler.ReleaseDisplay(binding.DisplayIndex);
        }

        // With false, bindings and events are dropped, but the camera keeps its enabled state and
        // target display.
        ReleaseAllDisplayBindings(UserOffShouldReleaseDisplayToOS());

        // External Display Outputs disabled
        if (newMode == -1)
        {
            UpdateCameraStates();
            return;
        }

        // User selected a specific external display
        if (newMode > 0)
        {
            if (_detectionService.IsDisplayActive(newMode))
            {
                Display display = Display.displays[newMode];
                HandleDisplayConnected(display);
            }
        }
        else
        {
            // Auto mode: activate any physically connected displays
            ActivatePhysicallyConnectedDisplays();
        }

        UpdateCameraStates();
    }

    private void HandleEventJoinedSession()
    {
        Debug.Log($"[TTDisplayManager] Joined network session (HasDisplayConnected={HasDisplayConnected})");
    }

    private void HandleViewportDestroyed(TTSceneGraphViewport destroyed)
    {
        foreach (DisplayBinding binding in itsDisplayBindings)
        {
            if (binding.Viewport == destroyed)
            {
                binding.Viewport = null;
            }
        }
    }

    private void HandleViewportCreated(TTSceneGraphViewport created)
    {
        foreach (DisplayBinding binding in itsDisplayBindings)
        {
            if (binding.Viewport == null)
            {
                // Every binding without a viewport takes the newly created one.
                binding.Viewport = created;
            }
        }
    }

    private void HandleFinishReadingAllData()
    {
        // These flags must be set before the pending display is processed. Otherwise
        // HandleDisplayConnected would queue it again as pending instead of binding it.
        itsReactToDisplayChanges = true;
        itsInitialized = true;
        OnInitialized.Initialize();

        bool processingPendingDisplay = pendingStartupBinding != null;

        // Process a display that connected before the manager was ready
        if (processingPendingDisplay)
        {
            Debug.Log($"[TTDisplayManager] Processing pending startup display at index {pendingStartupBinding.DisplayIndex}");
            // The Display is re-read from the live array by index. The pending field is cleared
            // before the call so a re-entrant path cannot process it twice.
            Display display = Display.displays[pendingStartupBinding.DisplayIndex];
            pendingStartupBinding = null;

            HandleDisplayConnected(display);
        }

        // A successful bind already calls UpdateCanvasResolution, so it is only called here when
        // there was nothing pending.
        if (!processingPendingDisplay)
        {
            UpdateCanvasResolution();
        }

        Debug.Log("[TTDisplayManager] Display manager initialized and ready to react to display changes");
    }

    // Helpers
    private DisplayBinding GetDisplayBindingByDisplay(Display display)
    {
        foreach (DisplayBinding binding in itsDisplayBindings)
        {
            if (binding != null && binding.Display == display)
            {
                return binding;
            }
        }
        return null;
    }

    // Public API
    public List<DisplayBinding> GetDisplayBindings() => itsDisplayBindings;

    public int GetNumberOfConnectedDisplays() => itsDisplayBindings.Count;

    public bool GetExternalDisplayCameraExists() => itsExternalDisplayCamera != null;

    // Gets hardware capabilities of a specific display
    public DisplayCapabilities GetDisplayCapabilities(int displayIndex) =>
        _displayHandler.GetDisplayCapabilities(displayIndex);

    public List<DisplayInfo> GetAvailableDisplayInfo()
    {
        var displayList = new List<DisplayInfo>();

        // Skip display[0] (main display)
        for (int i = 1; i < Display.displays.Length; i++)
        {
            if (_detectionService.IsDisplayActive(i))
            {
                Display display = Display.displays[i];
                var identity = _displayHandler.GetNativeIdentityForUnityIndex(i);
                displayList.Add(new DisplayInfo
                {
                    DisplayIndex = i,
                    Width = display.systemWidth,
                    Height = display.systemHeight,
                    OsDisplayNumber = identity != null ? identity.OsDisplayNumber : -1
                });
            }
        }

        return displayList;
    }

    // Events
    public System.Action<DisplayBinding> EventDisplayAdded;
    public System.Action<DisplayBinding> EventDisplayRemoved;
    public event System.Action EventNumberOfDisplaysChanged;
}
