using UnityEngine;

public static class Transform_FindInChildren
{
	// Depth-first search below lParent for a transform called lName; null when there is none.
	public static Transform FindInChildren(Transform lParent, string lName)
	{
		for (int i = 0; i < lParent.childCount; i++)
		{
			Transform lChild = lParent.GetChild(i);
			if (lChild.name == lName)
				return lChild;
			lChild = FindInChildren(lChild, lName);
			if (lChild != null)
				return lChild;
		}
		return null;
	}
}
