using System.Collections.Generic;

/// <summary>
/// An action that fires once: Initialize() runs the listeners added so far, and a listener added
/// after that runs at once.
/// </summary>
public class StickyAction
{
    private readonly List<System.Action> itsListeners = new List<System.Action>();
    private bool itsFired;

    public void AddListener(System.Action listener)
    {
        if (itsFired)
        {
            listener();
            return;
        }
        itsListeners.Add(listener);
    }

    public void Initialize()
    {
        if (itsFired) { return; }
        itsFired = true;
        foreach (System.Action listener in itsListeners)
        {
            listener();
        }
        itsListeners.Clear();
    }
}
