/// <summary>
/// One level of GameController's difficulty ladder; the game moves on to the next level once the
/// score passes scoreThreshold.
/// </summary>
[System.Serializable]
public class DifficultyLevel
{
    public int index;
    public int scoreThreshold;
    public int minBlocksForIntensity;
    public int maxBlocksForIntensity;
    public float maxSpeedModifier;
    public float maxHoldoverIntensity;
    public int minBlocksForDrop;
    public int maxLives;
}
