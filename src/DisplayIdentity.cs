/// <summary>
/// The stable identity of a monitor: the OS display id, which follows the monitor from slot to
/// slot, and the OS display number of the slot it sits in.
/// </summary>
public class DisplayIdentity
{
    public string DeviceId { get; set; }
    public int OsDisplayNumber { get; set; }
}
