using UnityEngine;

/// <summary>
/// A hand-placed screen that TilemapMover uses before its generated ones.
/// </summary>
[System.Serializable]
public class InitialScreenInfo
{
    public Transform screen;
    public bool removeAfterStart;
}
