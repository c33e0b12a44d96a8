/*
 * Provides stateless helpers for text, colors, floats, bounds and time; the methods share no state
 * and need no call order, and Equal is the only one built on another, Compare.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.IO;
using System.Text;

public static class Utils
{
    private const int secondsInHour = 60 * 60;
    private static char[] s_entityEndingChars = { ';' };

    public static string HtmlDecode(string html)
    {
        if (html == null)
        {
            return null;
        }

        // With no ampersand there is nothing to decode, so the same string is returned without
        // building a copy.
        if (html.IndexOf('&') < 0)
        {
            return html;
        }

        var output = new StringBuilder();
        var textWriter = new StringWriter(output,
                                          CultureInfo.InvariantCulture);

        int l = html.Length;
        for (int i = 0; i < l; i++)
        {
            char ch = html[i];

            if (ch == '&')
            {
                // Finds the next semicolon; only numeric entities such as &#65; or &#x41; are
                // decoded, while named ones such as &amp; are copied unchanged.
                int index = html.IndexOfAny(s_entityEndingChars, i + 1);
                if (index > 0 && html[index] == ';')
                {
                    string key = html.Substring(i + 1, index - i - 1);
                    if (key.Length > 1 && key[0] == '#')
                    {
                        try
                        {
                            if (key[1] == 'x' || key[1] == 'X')
                            {
                                // The digits after '#x' are read as hex, so &#x41; parses to 65
                                // and is written as 'A'.
                                ch = (char)int.Parse(key.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                ch = (char)int.Parse(key.Substring(1), CultureInfo.InvariantCulture);
                            }
                            // Moves the loop onto the semicolon, so the decoded char replaces the
                            // whole entity.
                            i = index; //Entity transformed
                        }
                        catch (FormatException)
                        {
                            //Malformed entity is kept as it is
                        }
                        catch (OverflowException)
                        {
                            //Malformed entity is kept as it is
                        }
                        catch (ArgumentException)
                        {
                            //Malformed entity is kept as it is
                        }
                    }
                }
            }

            textWriter.Write(ch);
        }

        return output.ToString();
    }

    public static Color ChangeTransparent(this Color c, float transparent)
    {
        return new Color(c.r, c.g, c.b, transparent);
    }

    public static int Compare(float first, float second, float precision = 0.001f)
    {
        // Values within precision count as equal: Compare(1.0005f, 1f) returns 0. Otherwise
        // CompareTo gives a negative or positive result.
        if (System.Math.Abs(first - second) <= precision)
        {
            return 0;
        }
        return first.CompareTo(second);
    }

    public static bool Equal(float first, float second, float precision = 0.001f)
    {
        return Compare(first, second, precision) == 0;
    }

    public static void Swap<T>(ref T x, ref T y)
    {
        T swap = y;
        y = x;
        x = swap;
    }

    public static bool Intersect2D(Bounds first, Bounds second)
    {
        // Setting z to zero on both copies ignores depth, so only x and y overlap decides the
        // result; Bounds is a struct, so the caller's values stay unchanged.
        first.center = new Vector3(first.center.x, first.center.y, 0f);
        second.center = new Vector3(second.center.x, second.center.y, 0f);
        return first.Intersects(second);
    }

    public static string FormatTime(int seconds)
    {
        // 5025 seconds gives 1 hour with 1425 left, then 23 minutes and 45 seconds: 01:23:45.
        // Hours past 99 print with more digits.
        int hours = seconds / secondsInHour;
        seconds %= secondsInHour;
        int minutes = seconds / 60;
        seconds %= 60;
        return string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
    }
}
