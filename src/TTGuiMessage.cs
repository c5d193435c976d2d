/// <summary>
/// A toast: its text, or its string table key unless itsSkipLocalization is set.
/// </summary>
public class TTGuiMessage
{
	public string itsMessage;
	public bool itsSkipLocalization;
}
