/// <summary>
/// How MethodCondition joins the results of its conditions.
/// </summary>
public enum ConditionJoinType
{
    AND = 0,
    OR = 1,
    XOR = 2
}
