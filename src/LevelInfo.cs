/// <summary>
/// Anything that can present itself as a single string.
/// </summary>
public interface LevelInfo
{
    string GetAsString();
}
