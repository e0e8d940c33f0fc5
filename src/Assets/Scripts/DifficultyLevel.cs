/*
 * Difficulty level holding a perfect-hit threshold and its firework patterns. Validate fills
 * defaults and validates each pattern, and GetRandomPattern picks one uniformly.
 */
using UnityEngine;

[System.Serializable]
public class DifficultyLevel
{
    [HideInInspector]
    public string name;

    public int perfectThreshold;

    public CustomizedFireworkPattern[] patterns;

    internal void Validate(int index)
    {
        name = "Level " + index + " | " + perfectThreshold;

        if (patterns.Length == 0)
        {
            patterns = new CustomizedFireworkPattern[1];
            patterns[0] = new CustomizedFireworkPattern();
        }

        for (int i = 0; i < patterns.Length; i++)
        {
            patterns[i].Validate();
        }

        if (perfectThreshold <= 0)
            perfectThreshold = 1;
    }

    /// <summary>
    /// Integer Random.Range excludes the upper bound, so any index from 0 to Length-1 can come
    /// back.
    /// </summary>
    internal CustomizedFireworkPattern GetRandomPattern()
    {
        return patterns[Random.Range(0, patterns.Length)];
    }
}
