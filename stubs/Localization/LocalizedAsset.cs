// Stand-in for the localization plug-in: the base of components that re-localize on a language switch.

/// <summary>
/// A component that fills itself from the current language. Language.SwitchLanguage calls
/// LocalizeAsset on every live LocalizedAsset. The base declares no Awake/OnEnable/Start: the
/// game's subclasses localize themselves from their own messages and override LocalizeAsset.
/// </summary>
public class LocalizedAsset : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Fills this component from the current language. The base has nothing to fill.
    /// </summary>
    public virtual void LocalizeAsset()
    {
    }
}
