/// <summary>
/// Creates a new DisplayHandlingService on each call; no instance is shared.
/// </summary>
public static class DisplayHandlerFactory
{
    public static DisplayHandlingService CreateHandler()
    {
        return new DisplayHandlingService();
    }
}
