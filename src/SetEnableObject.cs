/*
 * Activates or deactivates one entry of a serialized GameObject array by index, defaulting to the
 * first; indexes at or past the array length and null entries are ignored.
 */
using UnityEngine;

public class SetEnableObject : MonoBehaviour
{
	[SerializeField]
	private GameObject[] gameObjects;

	public void Enable(int index = 0)
	{
		if (gameObjects.Length > index && gameObjects[index] != null)
		{
			gameObjects[index].SetActive(true);
		}
	}

	public void Disable(int index = 0)
	{
		if (gameObjects.Length > index && gameObjects[index] != null)
		{
			gameObjects[index].SetActive(false);
		}
	}
}
