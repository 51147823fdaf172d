/*
 * Loads every SO_FuelValue asset under the FuelValueAssets resources path once, groups them by
 * filtration type in a static dictionary, and answers lookups for a given item and type. The first
 * instance to wake does the loading and persists across scene loads; later instances destroy
 * themselves. Lookups made before that load find nothing and return null.
 */
using System.Collections.Generic;
using UnityEngine;
public class LiquidFuelManager : MonoBehaviour
{
    private static Dictionary<FuelValue_FiltrationType, List<SO_FuelValue>> fuelValueDictionary = new Dictionary<FuelValue_FiltrationType, List<SO_FuelValue>>();
    private static bool initialized = false;

    private void Awake()
    {
        // The flag is static, so a duplicate in a new scene is removed before it can add the
        // assets a second time.
        if (initialized)
        {
            Destroy(gameObject);
            return;
        }
        initialized = true;

        DontDestroyOnLoadManager.AddGameObject(gameObject);

        SO_FuelValue[] _soFuelValController = Resources.LoadAll<SO_FuelValue>("FuelValueAssets");
        if (_soFuelValController != null)
        {
            for (int i = 0; i < _soFuelValController.Length; i++)
            {
                SO_FuelValue _so = _soFuelValController[i];
                if (_so == null)
                    continue;

                if (fuelValueDictionary.ContainsKey(_so.fuelFiltrationType))
                {
                    fuelValueDictionary[_so.fuelFiltrationType].Add(_so);
                }
                else
                {
                    fuelValueDictionary.Add(_so.fuelFiltrationType, new List<SO_FuelValue>()
                    {
                        _so
                    });
                }
            }
        }
    }

    public static SO_FuelValue GetFilteredFuelValueSoFromItem(Item_Base item, FuelValue_FiltrationType fVFilterType)
    {
        List<SO_FuelValue> _sos;
        fuelValueDictionary.TryGetValue(fVFilterType, out _sos);

        if (_sos != null)
        {
            foreach (SO_FuelValue so in _sos)
            {
                if (so == null)
                    continue;

                // The first entry for the item wins, in load order.
                if (so.itemType == item)
                    return so;
            }
        }

        // Null when the type has no entries or none of them matches the item.
        return null;
    }
}
