/// <summary>
/// Per-frame hook; TTController's Update calls UpdateMethod on each registered implementation.
/// </summary>
public interface ITickable
{
    void UpdateMethod();
}
