// Whether tapping fills building blocks; the tutorial switches it off during its building steps.
public static class BuildingBlock
{
    public static bool EnableBuild = true;
}
