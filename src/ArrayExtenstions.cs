/*
 * Shuffles an array in place with a Fisher-Yates pass, swapping each last unshuffled slot with a
 * random slot at or before it.
 */
#region

using System;
using UnityEngine;
using Object = UnityEngine.Object;

#endregion

public static class ArrayExtenstions
{
    private static System.Random rng = new System.Random();

    public static void Shuffle<T>(this T[] array)
    {
		int n = array.Length; 
		while (n > 1) 
		{ 
			int k = rng.Next(n); 
			n--; 
			T temp = array[n]; 
			array[n] = array[k]; 
			array[k] = temp; 
		}        
    }
}
