/// <summary>
/// 消息框关闭方式
/// </summary>
public enum MsgBoxType
{
    OK,
    Cancel
}
