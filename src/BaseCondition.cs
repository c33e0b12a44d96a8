/*
 * Abstract component base; each subclass answers IsTrue from its own fields or scene state.
 */
using UnityEngine;

public abstract class BaseCondition : CacheBehaviour
{
    public abstract bool IsTrue();
}
