/// <summary>
/// A condition a reward waits for, with the text that tells the player what it asks.
/// </summary>
public interface IRewardCondition
{
    bool IsComplete();
    string GetConditionDescription();
}
