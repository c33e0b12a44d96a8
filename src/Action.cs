/*
 * Serializable reflected method call whose result comes back as a plain object.
 */
using System;
using UnityEngine;

[Serializable]
public class Action : BaseDelegate<object>
{
    
}
