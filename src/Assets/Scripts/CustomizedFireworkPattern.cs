/*
 * Serializable pattern entry that Validate normalizes. It forces fireworkOrder to exactly
 * numberOfFireworks entries and turns deprecated Coin entries into Normal. It then rebuilds the
 * inspector name from the pattern, the count and the first letter of each type.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CustomizedFireworkPattern
{
    [HideInInspector]
    public string name;

    public FireworkPattern pattern;
    public int numberOfFireworks;

    public List<FireworkType> fireworkOrder;

    internal void Validate()
    {
        // A None pattern, zero count or empty order collapses to a single firework, keeping the
        // first listed type or else Normal.
        if (pattern == FireworkPattern.None || numberOfFireworks == 0 || fireworkOrder.Count == 0)
        {
            numberOfFireworks = 1;
            if (fireworkOrder.Count > 0)
                fireworkOrder = new List<FireworkType> { fireworkOrder[0] };
            else
                fireworkOrder = new List<FireworkType> { FireworkType.Normal };
        }
        else
        {
            while (fireworkOrder.Count < numberOfFireworks)
            {
                fireworkOrder.Add(FireworkType.Normal);
            }

            // Trims extras; i-- rechecks the same index after each removal, e.g. a count of 3 with
            // five entries leaves the first three.
            for (int i = 0; i < fireworkOrder.Count; i++)
            {
                if (i > numberOfFireworks - 1)
                {
                    fireworkOrder.RemoveAt(i);
                    i--;
                }
            }
        }

        string fireworksOrderString = " | ";
        for (int i = 0; i < fireworkOrder.Count; i++)
        {
            if (fireworkOrder[i] == FireworkType.Coin)
            {
                // Coin type is deprecated. If there is any, change it to normal.
                fireworkOrder[i] = FireworkType.Normal;
            }

            if (i != fireworkOrder.Count - 1)
            {
                fireworksOrderString += fireworkOrder[i].ToString()[0] + "-";
            }
            else
            {
                fireworksOrderString += fireworkOrder[i].ToString()[0];
            }
        }

        // E.g. two entries, Normal then Bomb, end the name with "(2) | N-B".
        name = pattern.ToString() + " (" + fireworkOrder.Count + ")" + fireworksOrderString;
    }
}
