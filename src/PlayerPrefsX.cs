/*
 * Saves arrays and vectors in PlayerPrefs as a single string: numbers and booleans are joined with
 * '|', and strings with a newline unless a separator is given. Getters split the stored string and
 * convert each part. A missing key yields an empty array, or, in the overloads with defaults, an
 * array of defaultSize filled with defaultValue. Setters return false for an empty array or when
 * PlayerPrefs.SetString throws.
 */
using UnityEngine;
using System.Text;

public static class PlayerPrefsX {
	/// <summary>
	/// Used as a plain split character, not as a pattern.
	/// </summary>
	private const string VALUE_SEPARATOR = "|";
	private const string STRING_SEPARATOR = "\n";

	#region Vector3
	public static bool SetVector3(string key, Vector3 vector) {
		// Stored as three floats; GetVector3 returns Vector3.zero when fewer than three come back,
		// including for a missing key.
		return SetFloatArray(key, vector.x, vector.y, vector.z);
	}
	
	public static Vector3 GetVector3(string key) {
		float[] arr = GetFloatArray(key);
		
		if (arr.Length < 3) {
			return Vector3.zero;
		}
		
		return new Vector3(arr[0], arr[1], arr[2]);
	}
	#endregion

	#region boolean
	public static bool SetBoolArray(string key, params bool[] boolArray) {
		if (boolArray.Length == 0) {
			return false;
		}
		
		StringBuilder arrString = new StringBuilder();
		// The last element is appended after the loop, so no trailing separator is written: {true,
		// false} becomes "True|False".
		for (int i = 0; i < boolArray.Length - 1; ++i) {
			arrString.Append(boolArray[i]).Append(VALUE_SEPARATOR);
		}
		
		arrString.Append( boolArray[boolArray.Length - 1] );
		
		try {
			PlayerPrefs.SetString(key, arrString.ToString());
		} catch (System.Exception) {
			return false;
		}

		return true;
	}
	
    public static bool[] GetBoolArray(string key)  {
		if ( PlayerPrefs.HasKey(key) ) {
			// Convert.ToBoolean reads "True" and "False" as bool.ToString writes them; any other
			// part throws.
			string[] arrString = PlayerPrefs.GetString(key).Split(VALUE_SEPARATOR[0]);
			bool[] arr = new bool[arrString.Length];
			for (int i = 0; i < arrString.Length; ++i) {
				arr[i] = System.Convert.ToBoolean(arrString[i]);
			}
			
			return arr;
		}
		
		return new bool[0];
    }

	/// <summary>
	/// The stored array keeps its saved length; defaultSize only shapes the fallback.
	/// </summary>
	public static bool[] GetBoolArray(string key, bool defaultValue, int defaultSize) {
		if (PlayerPrefs.HasKey(key)) {
			return GetBoolArray(key);
		}
		
		bool[] arr = new bool[defaultSize];
		for (int i = 0; i < defaultSize; ++i) {
			arr[i] = defaultValue;
		}
		
		return arr;
	}
	#endregion

	#region Integer
	public static bool SetIntArray(string key, params int[] intArray) {
		if (intArray.Length == 0) {
			return false;
		}
		
		StringBuilder arrString = new StringBuilder();
		for (int i = 0; i < intArray.Length - 1; ++i) {
			arrString.Append(intArray[i]).Append(VALUE_SEPARATOR);
		}
		
		arrString.Append( intArray[intArray.Length - 1] );
		
		try {
			PlayerPrefs.SetString(key, arrString.ToString());
		} catch (System.Exception) {
			return false;
		}

		return true;
	}
	
    public static int[] GetIntArray(string key)  {
		if ( PlayerPrefs.HasKey(key) ) {
			string[] arrString = PlayerPrefs.GetString(key).Split(VALUE_SEPARATOR[0]);
			int[] arr = new int[arrString.Length];
			for (int i = 0; i < arrString.Length; ++i) {
				// Any part that is not an integer makes Convert.ToInt32 throw.
				arr[i] = System.Convert.ToInt32(arrString[i]);
			}
			
			return arr;
		}
		
		return new int[0];
    }

	public static int[] GetIntArray(string key, int defaultValue, int defaultSize) {
		if (PlayerPrefs.HasKey(key)) {
			return GetIntArray(key);
		}
		
		int[] arr = new int[defaultSize];
		for (int i = 0; i < defaultSize; ++i) {
			arr[i] = defaultValue;
		}
		
		return arr;
	}
	#endregion
	
	#region Float
	public static bool SetFloatArray(string key, params float[] floatArray) {
		if (floatArray.Length == 0) {
			return false;
		}
		
		StringBuilder arrString = new StringBuilder();
		for (int i = 0; i < floatArray.Length - 1; ++i) {
			// Floats are formatted here and parsed in GetFloatArray with the current culture.
			arrString.Append(floatArray[i]).Append(VALUE_SEPARATOR);
		}
		
		arrString.Append( floatArray[floatArray.Length - 1] );
		
		try {
			PlayerPrefs.SetString(key, arrString.ToString());
		} catch (System.Exception) {
			return false;
		}

		return true;
	}
	
    public static float[] GetFloatArray(string key)  {
		if ( PlayerPrefs.HasKey(key) ) {
			string[] arrString = PlayerPrefs.GetString(key).Split(VALUE_SEPARATOR[0]);
			float[] arr = new float[arrString.Length];
			for (int i = 0; i < arrString.Length; ++i) {
				arr[i] = System.Convert.ToSingle(arrString[i]);
			}
			
			return arr;
		}
		
		return new float[0];
    }

	public static float[] GetFloatArray(string key, float defaultValue, int defaultSize) {
		if (PlayerPrefs.HasKey(key)) {
			return GetFloatArray(key);
		}
		
		float[] arr = new float[defaultSize];
		for (int i = 0; i < defaultSize; ++i) {
			arr[i] = defaultValue;
		}
		
		return arr;
	}
	#endregion
	
	#region String
	public static bool SetStringArray(string key, char separator, params string[] stringArray) {
		if (stringArray.Length == 0) {
			return false;
		}

		try {
			// An element containing the separator comes back split into several elements.
			PlayerPrefs.SetString(key, string.Join(separator.ToString(), stringArray));
		} catch (System.Exception) {
			return false;
		}

		return true;
	}
	
	public static bool SetStringArray(string key, params string[] stringArray) {
		// Uses the newline separator, matching the one-argument GetStringArray.
		if (!SetStringArray(key, STRING_SEPARATOR[0], stringArray)) {
			return false;
		}

		return true;
	}
	
	public static string[] GetStringArray(string key, char separator)  {
		if (PlayerPrefs.HasKey(key)) {
			return PlayerPrefs.GetString(key).Split(separator);
		}
		
		return new string[0];
	}
	
	public static string[] GetStringArray(string key) {
		if (PlayerPrefs.HasKey(key)) {
			return PlayerPrefs.GetString(key).Split(STRING_SEPARATOR[0]);
		}
		
		return new string[0];
	}
	
	/// <summary>
	/// Same default rule as the numeric getters: a stored string keeps its own element count.
	/// </summary>
	public static string[] GetStringArray(string key, char separator, string defaultValue, int defaultSize) {
		if (PlayerPrefs.HasKey(key)) {
			return PlayerPrefs.GetString(key).Split(separator);
		}
		
		string[] arr = new string[defaultSize];
		for (int i = 0; i < defaultSize; ++i) {
			arr[i] = defaultValue;
		}
		
		return arr;
	}

	public static string[] GetStringArray(string key, string defaultValue, int defaultSize) {
		return GetStringArray(key, STRING_SEPARATOR[0], defaultValue, defaultSize);
	}
	#endregion
}
