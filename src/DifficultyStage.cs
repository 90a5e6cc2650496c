/*
 * Pairs a score threshold with probabilities, each limited to 0 to 1 in the inspector.
 */
using UnityEngine;

[System.Serializable]
public class DifficultyStage
{
    public int startingFromScore;

    [Range(0f,1f)]
    public float[] probabilities;
}
