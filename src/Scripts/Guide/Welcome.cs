// The welcome scene's flag: cleared once the player has entered the tutorial.
public static class Welcome
{
    public static bool First = true;
}
