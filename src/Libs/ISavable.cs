/// <summary>
/// Contract for objects that can load and save their own state.
/// </summary>
public interface ISavable
{
    void Load();
    void Save();
}
