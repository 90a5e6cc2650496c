/// <summary>
/// Where a tower part's portals go; Unset is the no-portal value. TowerGenerator casts probability
/// indexes and Random.Range(2, 4) to it, so the order matters.
/// </summary>
public enum PortalPosition
{
    Left,
    Right,
    Both,
    Unset
}
