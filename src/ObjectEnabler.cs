using UnityEngine;

/*
 * A set of alternative objects of which one is shown (honey levels, a character's page).
 */
public class ObjectEnabler : MonoBehaviour
{
	[SerializeField] private GameObject[] objects = new GameObject[0];

	public void ActivateIndex(int index, bool deactivateOthers)
	{
		for (int i = 0; i < objects.Length; i++)
		{
			if (i == index)
			{
				objects[i].SetActiveSafe(true);
			}
			else if (deactivateOthers)
			{
				objects[i].SetActiveSafe(false);
			}
		}
	}

	/// <summary>
	/// Hides every object but the one at exceptIndex (none when out of range).
	/// </summary>
	public void DeactivateAllObject(int exceptIndex = -1)
	{
		for (int i = 0; i < objects.Length; i++)
		{
			if (i != exceptIndex)
			{
				objects[i].SetActiveSafe(false);
			}
		}
	}
}
