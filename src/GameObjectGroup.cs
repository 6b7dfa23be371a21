using UnityEngine;

/// <summary>
/// An asset that lists the objects needing pools, so all pools can be set up with one call.
/// </summary>
public class GameObjectGroup : ScriptableObject
{	
	public MiderelGameObject[] p_MiderelGameObjects; // Game Objects to create pools for

	// Function to initialize pools
	public void InitPools()
	{
		// Each entry is dereferenced directly, so a null slot in the array throws here.
		for(int i=0; i < p_MiderelGameObjects.Length; i++)
		{
			p_MiderelGameObjects[i].InitPool();
		}
	}
}
