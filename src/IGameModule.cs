/// <summary>
/// A core module that GameInitializer initializes in the order of its list.
/// </summary>
public interface IGameModule
{
    void Initialize();
}
