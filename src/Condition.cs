/*
 * Bool-returning serializable delegate; MethodCondition XORs negation into its result.
 */
using UnityEngine;

[System.Serializable]
public class Condition : BaseDelegate<bool>
{
    public bool negation;
}
