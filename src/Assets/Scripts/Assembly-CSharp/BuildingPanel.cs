/// <summary>
/// Adds no members to YcPanel; BuildingNode hides its object before opening placement.
/// </summary>
public class BuildingPanel : YcPanel
{
}
