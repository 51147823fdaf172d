/*
 * Performs weighted random selection over a serialized list of Unity objects. A draw takes a value
 * in [0, total weight) and walks the items, adding up weights until the value falls below the
 * running sum. An item can be a SO_RandomizerCategory, and in that case the draw continues in its
 * nested randomizer, so categories form a tree. The inspector routine writes a percentage for each
 * item and caches the total weight.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class RandomItem
{
    /// <summary>
    /// Holds either the object to return or a SO_RandomizerCategory to recurse into.
    /// </summary>
    public UnityEngine.Object obj;
    /// <summary>
    /// Display text written by InspectorGUI. For example, weight 1 out of a total of 4 gives "25%".
    /// </summary>
    public string spawnChance;
    public float  weight = 1f;
}

[Serializable]
public class Randomizer 
{
    [SerializeField]
    UnityEngine.Object componentType;

    public  RandomItem[] items;
    /// <summary>
    /// Index of the last item returned directly by a weighted draw. A draw that goes into a
    /// category leaves this index unchanged.
    /// </summary>
    public  uint         lastRandomizedIndex;

    [SerializeField]
    float totalWeight;

    public float TotalWeight
    {
        get
        {
            float totalWeight = 0f;
            if (items != null && items.Length > 0)
            {
                foreach (RandomItem randomItem in items)
                {
                    totalWeight += randomItem.weight;
                }
            }

            return totalWeight;
        }
    }

    public bool HasItems => items != null && items.Length > 0;

    void InspectorGUI()
    {
        float totalWeight = this.TotalWeight;

        if (totalWeight != 0f)
        {
            foreach (RandomItem randomItem in items)
            {
                float randomChance = (randomItem.weight / totalWeight) * 100f;
                randomItem.spawnChance = randomChance + "%";

                if (componentType != null &&  randomItem.obj != null)
                {
                    // Resolves the component type from the reference's name, then replaces a
                    // GameObject item with that component on it.
                    Type type = Type.GetType(componentType.name);

                    if (randomItem.obj is GameObject)
                    {
                        GameObject gameObject = ((GameObject)randomItem.obj);
                        if (gameObject != null)
                        {
                            randomItem.obj = gameObject.GetComponent(type);
                        }
                    }
                }
            }
        }

        this.totalWeight = totalWeight;
    }

    public T[] GetAllItems<T>()
    {
        List<T> items = new List<T>();

        for (int i = 0; i < this.items.Length; i++)
        {
            RandomItem item = this.items[i];

            if (item != null && item.obj != null)
            {
                if (item.obj is SO_RandomizerCategory)
                {
                    SO_RandomizerCategory category = ((SO_RandomizerCategory)item.obj);

                    if (category != null)
                    {
                        // Categories are flattened recursively, so the result holds matching
                        // leaves from every nested level.
                        items.AddRange(category.randomizer.GetAllItems<T>());
                    }
                }
                else if (item.obj is T)
                {
                    items.Add((T)(object)item.obj);
                }
            }
        }

        return items.ToArray();
    }

    public T[] GetRandomItems<T>(int amountOfItems)
    {
        T[] items = new T[amountOfItems];

        for (int i = 0; i < items.Length; i++)
        {
            items[i] = GetRandomItem<T>();
        }

        return items;
    }

    public T GetRandomItem<T>()
    {
        float totalWeight = TotalWeight;

        // Unity's float Range can return the total itself. That value matches no item and yields
        // default.
        float randomValue = UnityEngine.Random.Range(0f, totalWeight);

        return GetRandomItem<T>(randomValue);
    }

    public T GetRandomItem<T>(System.Random randomGenerator)
    {
        float totalWeight = TotalWeight;

        float randomValue = (float)(randomGenerator.NextDouble() * totalWeight);

        return GetRandomItem<T>(randomValue);
    }

    public T GetRandomItem<T>(float randomValue)
    {
        float totalWeight = 0f;

        // Example: with weights 1 and 3 and a value of 2.5, the running sums are 1 and then 4, so
        // the second item is chosen.
        for (uint i = 0; i < items.Length; i++)
        {
            RandomItem randomItem = this.items[i];
            totalWeight += randomItem.weight;

            if (randomValue < totalWeight)
            {
                // A null object in the chosen slot returns default instead of falling through to
                // later items.
                if (randomItem.obj == null)
                {
                    return default(T);
                }

                if (randomItem.obj is SO_RandomizerCategory)
                {
                    SO_RandomizerCategory category = ((SO_RandomizerCategory)randomItem.obj);

                    if (category == null)
                    {
                        Debug.Log("Category was null");
                    }
                    else
                    {
                        // A category draws from its own randomizer with a fresh Unity random value
                        // and ignores the value given here.
                        T item = category.randomizer.GetRandomItem<T>();

                        return item;
                    }
                }

                // An item of the wrong type is skipped. A later item of type T is returned
                // instead, because the running sum only grows.
                if (randomItem.obj is T)
                {
                    lastRandomizedIndex = i;

                    T desiredObject = (T)(object)randomItem.obj;
                    return desiredObject;
                }
            }
        }

        return default(T);
    }

    public T GetItemByIndex<T>(uint index)
    {
        // An out-of-range index returns default. Otherwise the cast requires the item to be a T.
        if (index < 0 || index >= items.Length)
        {
            return default(T);
        }

        return (T)(object)items[index].obj;
    }

    public int GetIndexFromItem<T>(T item)
    {
        if (item == null)
        {
            return -1;
        }

        for (int i = 0; i < items.Length; i++)
        {
            RandomItem randomItem = this.items[i];

            // Compares only top-level items, using Equals, so objects inside categories are never
            // found.
            if (randomItem != null && randomItem.obj is T && item.Equals((T)(object)randomItem.obj))
            {
                return i;
            }
        }

        return -1;
    }

    public int GetItemCount()
    {
        if (items == null) { return 0; }

        return items.Length;
    }
}
