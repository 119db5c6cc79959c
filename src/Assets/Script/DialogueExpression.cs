/// <summary>
/// 表情，注意其Index（对应 F0 + 序号 + .exp.json）
/// </summary>
public enum DialogueExpression
{
    F00, F01, F02, F03, F04, F05, F06, F07, F08, F09, F010, F011,
    F012, F013, F014, F015, F016, F017, F018, F019, F020, F021, F022, F023
}
