/// <summary>
/// Where save data is stored: a file or Unity PlayerPrefs.
/// </summary>
public enum SaveGameContainer
{
    File,
    PlayerPrefs
}
