/// <summary>
/// The player's saved progress.
/// </summary>
public class SaveData
{
    public static SaveData Instance { get; } = new SaveData();

    public int Coins;
}
