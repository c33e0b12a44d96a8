/*
 * Resolves a method by name on the first Do call and caches it. A Method delegate looks on the
 * target component's type, and a Static delegate looks on DelegatesHelper. Each call then invokes
 * the cached method and casts the result to T.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class BaseDelegate<T>
{
    public static Type classHelperType = typeof(DelegatesHelper);
    public DelegateType type;
    public MonoBehaviour target;
    public String method;
    public List<DelegateParameter> parameters = new List<DelegateParameter>();

    private MethodInfo _methodInfo;
    private object[] _params;

    public T Do()
    {
        if(_methodInfo == null)
        {
            if(type == DelegateType.Method)
            {
                _methodInfo = target.GetType().GetMethod(method);
            }
            else if(type == DelegateType.Static)
            {
                _methodInfo = classHelperType.GetMethod(method);
            }
            // Parameter values are read only once, together with the method lookup; an empty list
            // passes null, which a method with no parameters expects.
            _params = parameters.Count > 0 ?
                    parameters.Select(x => x.GetValue()).ToArray() : null;
        }
        return (T)_methodInfo.Invoke(target, _params);
    }
}
