// Stand-in for HOTween: the update types, ease types and the component interface.
namespace Holoville.HOTween
{
    public enum UpdateType
    {
        Update,
        LateUpdate,
        TimeScaleIndependentUpdate
    }

    public enum EaseType
    {
        Linear,
        EaseInSine,
        EaseOutSine,
        EaseInQuad,
        EaseOutQuad,
        EaseInCubic,
        EaseInOutBack
    }

    public interface IHOTweenComponent
    {
        float elapsed { get; }
    }
}
