/// <summary>
/// One phase of the ship level: the movers that run together and how long they run.
/// </summary>
[System.Serializable]
public class MoverInfo
{
    public ObjectMover[] movers;
    public float timeForMover;
}
