/*
 * An asset that wraps a Randomizer so it can be nested as a category.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "RandomizerCategory", menuName = "Raft/RandomizerCategory")]
public class SO_RandomizerCategory : ScriptableObject
{
    public Randomizer randomizer;
}
