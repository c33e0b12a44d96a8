/*
 * Static holder whose public static methods Static-type delegates look up by name.
 */
using UnityEngine;

public static class DelegatesHelper
{
    public static void SpawnRandomObject(GameObject[] objects)
    {
    }
}
