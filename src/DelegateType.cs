/// <summary>
/// Where a BaseDelegate finds its method: on its target, or static on DelegatesHelper.
/// </summary>
public enum DelegateType
{
    Method = 0,
    Static = 1
}
