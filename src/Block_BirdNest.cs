/*
 * Network messages for a bird nest: one records which egg and feather objects are currently
 * active, and the other carries an item count for a lay event.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Message_Birdnest_Create : Message_NetworkBehaviour
{
    public bool[] activeEggs; //Which of our eggs are active?
    public bool[] activeFeathers; //Which of our feathers are active?

    public Message_Birdnest_Create(Messages type, BirdsNest nest) : base(type, nest)
    {
        // Both arrays are sized from the nest's own egg and feather arrays, so index i matches
        // nest.eggs[i] or nest.feathers[i]; activeInHierarchy is false whenever any parent object
        // is inactive.
        activeEggs = new bool[nest.eggs.Length];
        for (int i = 0; i < activeEggs.Length; i++)
        {
            activeEggs[i] = nest.eggs[i].activeInHierarchy;
        }

        activeFeathers = new bool[nest.feathers.Length];
        for (int i = 0; i < activeFeathers.Length; i++)
        {
            activeFeathers[i] = nest.feathers[i].activeInHierarchy;
        }
    }
}

[System.Serializable]
public class Message_Birdnest_Lay : Message_NetworkBehaviour
{
    public int numberOfItems;

    public Message_Birdnest_Lay(Messages type, MonoBehaviour_Network behaviour, int numberOfItems) : base(type, behaviour)
    {
        this.numberOfItems = numberOfItems;
    }
}
