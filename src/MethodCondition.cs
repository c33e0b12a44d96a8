using UnityEngine;

[System.Serializable]
public class MethodCondition : BaseCondition
{
    [SerializeField]
    Condition[] _conditions;
    [SerializeField]
    ConditionJoinType _joinType;

    public override bool IsTrue()
    {
        // No conditions counts as true.
        if (_conditions == null || _conditions.Length == 0)
        {
            return true;
        }

        // Starting value per join: true for AND, false for OR and XOR. XOR gives true when an odd
        // number of conditions hold.
        bool ret = _joinType == ConditionJoinType.AND;
        foreach (Condition c in _conditions)
        {
            switch(_joinType)
            {
                case ConditionJoinType.AND:
                    // Every condition is evaluated with no short-circuit, and negation flips each
                    // result.
                    ret = ret & (c.Do() ^ c.negation);
                    break;

                case ConditionJoinType.OR:
                    ret = ret | (c.Do() ^ c.negation);
                    break;

                case ConditionJoinType.XOR:
                    ret = ret ^ (c.Do() ^ c.negation);
                    break;
            }
        }
        return ret;
    }

}
