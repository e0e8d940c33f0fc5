/*
 * Shortens a number for price labels. Values below 1000, including negatives, are printed as they
 * are. Thousands show one decimal below 100,000 and whole K above it, millions always show one
 * decimal, and 1,000,000,000 or more shows "999M".
 */
using UnityEngine;
using UnityEngine.UI;

public class StringUtils : MonoBehaviour
{
	public static string GetFormattedIntToString(int value)
	{
		string o = value.ToString();
		if (value < 1000)
		{
			return o;
		}

		if (value >= 1000 && value < 10000)
		{			
			// Rounds down to tenths: 2,550 gives 25, then 2.5 and "2.5K"; 12,345 gives "12.3K".
			// G15 hides the binary remainder left by multiplying by .1.
			o = ((Mathf.FloorToInt(value * .01f) * .1)).ToString("G15") + "K"; 
		}
		else if (value >= 10000 && value < 100000)
		{			
			o = ((Mathf.FloorToInt(value * .01f) * .1)).ToString("G15") + "K"; 
		}
		else if (value >= 100000 && value < 1000000)
		{			
			o = Mathf.FloorToInt(value * .001f).ToString() + "K"; 
		}
		else if (value >= 1000000 && value < 10000000)
		{			
			// 2,560,000 times .00001 floors to 25, which gives "2.5M".
			o = ((Mathf.FloorToInt(value * .00001f) * .1)).ToString("G15") + "M"; 
		}
		else if (value >= 10000000 && value < 100000000)
		{			
			o = ((Mathf.FloorToInt(value * .00001f) * .1)).ToString("G15") + "M"; 
		}
		else if (value >= 100000000 && value < 1000000000)
		{			
			o = ((Mathf.FloorToInt(value * .00001f) * .1)).ToString("G15") + "M"; 
		}
		else
		{
			o = "999M";
		}

		return o;
	}
}
