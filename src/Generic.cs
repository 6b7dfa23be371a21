using UnityEngine;

public class Generic
{
	// Sets the transform parent and resets the transformation
	public static void ObjectAttach(Transform lObject, Transform parent = null)
	{
		// Local values are reset after reparenting so the object sits exactly at the parent's
		// origin.
		lObject.parent 			= parent;
		lObject.localPosition 	= Vector3.zero;
		lObject.localScale 		= Vector3.one;
		lObject.localRotation 	= Quaternion.identity;
	}
	
	public static void ForceLayer(GameObject lGO, int lLayer)
	{
		//Set the layer of the game object
		lGO.layer = lLayer;
		
		//Update all the children
		Transform lTransform = lGO.transform;
		// Recurses through the full hierarchy, so every descendant gets the layer, not only direct
		// children.
		for(int i=0;i<lTransform.childCount;i++)
		{
			ForceLayer(lTransform.GetChild(i).gameObject,lLayer);
		}
	}
	
	// Destroys all the children
	public static void DestroyChildren(GameObject lGO)
	{
		DestroyChildren(lGO.transform);
	}
	
	// Destroys all the children
	public static void DestroyChildren(Transform lTransform)
	{
		if (lTransform.childCount > 0)
		{
			Transform child = null;
			// Iterates backwards because unparenting removes the child from this transform's child
			// list.
			for( int i = lTransform.childCount-1 ; i >= 0 ; i-- )
			{
				child = lTransform.GetChild(i);
				if(child != null)
				{
					// Detaching first makes childCount drop at once, since Destroy only takes
					// effect at the end of the frame.
					child.parent = null;
					Object.Destroy( child.gameObject );
				}
			}
		}
	}
	
	// Hides all the children
	public static void HideChildren(Transform lTransform, bool lShow)
	{
		if (lTransform.childCount > 0)
		{
			Transform child = null;
			// lShow true shows, false hides the direct children only.
			for( int i = lTransform.childCount-1 ; i >= 0 ; i-- )
			{
				child = lTransform.GetChild(i);
				if(child != null)
				{
					child.gameObject.SetActive(lShow);
				}
			}
		}
	}
	
	// Renames, resets postion of the game object and destroys the old object
	public static void ReplaceGameObject(GameObject lStart, GameObject lReplacement)
	{
		Transform lStartTransform 		= lStart.transform;
		Transform lReplacementTransform = lReplacement.transform;
		lReplacementTransform.name 			= lStartTransform.name;
		lReplacementTransform.localPosition = lStartTransform.localPosition;
		lReplacementTransform.localScale 	= lStartTransform.localScale;
		lReplacementTransform.localRotation = lStartTransform.localRotation;
		
		//Move all children to the replacement
		for (int i = lStartTransform.childCount - 1; i >= 0; i--)
		{
			lStartTransform.GetChild(i).parent = lReplacementTransform;
		}
	   
		Object.Destroy(lStart);
	}
	
	public static string GameObjectPath(GameObject lObject)
	{
		string lPath = lObject.name;
		Transform lParent = lObject.transform.parent;
		
		// Stops before the root, so the topmost ancestor's name is left out of the path.
		while(lParent != null && lParent.parent != null)
		{
			lPath = string.Format("{0}/{1}",lParent.name,lPath);
			lParent = lParent.parent;
		}
		
		return lPath;
	}
	
}
