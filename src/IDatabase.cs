/// <summary>
/// A database asset that DataLoader loads from Resources: Init once loaded, Deinit when DataLoader
/// is destroyed.
/// </summary>
public interface IDatabase
{
    void Init();
    void Deinit();
}
