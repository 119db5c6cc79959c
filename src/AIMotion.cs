/// <summary>
/// [Motion]: 动作
/// </summary>
public enum AIMotion
{
    Null,
    Stop,
    Move,
    SayHello,
    Agitated
}
