/// <summary>
/// Start-up hook; TTController's Start calls Initialize on each registered implementation.
/// </summary>
public interface IInitializable
{
    void Initialize();
}
