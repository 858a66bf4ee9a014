// Ordered from worst to best: IsInWindowOrBetter compares their values
public enum ActionWindow
{
    None,
    Miss,
    Wrong,
    Bad,
    Good,
    Perfect
}
