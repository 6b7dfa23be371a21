/*
 * Serializable set of four part names that describe a trolley: body, wheels, rear and accessory.
 * Apply turns this set into the visible model by activating child objects named after the parts.
 * The Modified flag is raised by every setter and cleared by Apply, so an owner can reapply only
 * after a change. Serialize writes the parts as JSON. The static unlock methods keep one list of
 * unlocked names per part type, loaded once from user settings and written back whenever a new
 * name is added.
 */
using UnityEngine;
using System.Collections.Generic;
using EvneDor.MiniJSON;

[System.Serializable]
public class TrolleyConfiguration
{
	[SerializeField] private string m_Body;
	[SerializeField] private string m_Wheels;
	[SerializeField] private string m_Rear;
	[SerializeField] private string m_Accessory;

	/// <summary>
	/// Not serialized, so a configuration read back from data starts unmodified.
	/// </summary>
	private bool m_Modified;

	// Cached unlock lists.
	private static List<string> m_BodyUnlocks;
	/// <summary>
	/// Shared by all instances and loaded on first use; the lists are never fetched again
	/// afterwards.
	/// </summary>
	private static List<string> m_WheelUnlocks;
	private static List<string> m_RearUnlocks;
	private static List<string> m_AccessoryUnlocks;

	public TrolleyConfiguration()
	{
	}

	//getters and setters

	public string Body
	{
		get { return m_Body; }
		set { m_Modified = true; m_Body = value; }
	}

	public string Wheels
	{
		get { return m_Wheels; }
		set { m_Wheels = value; m_Modified = true; }
	}

	public string Rear
	{
		get { return m_Rear; }
		set { m_Rear = value; m_Modified = true; }
	}

	public string Accessory
	{
		get { return m_Accessory; }
		set { m_Accessory = value; m_Modified = true; }
	}

	public bool Modified
	{
		get { return m_Modified; }
	}

	public void Apply(Transform lTrolleyRoot)
	{
		Transform lAssemblyRoot = null;
		// Every child is hidden first, so at most the four named parts end up active.
		for(int i = 0; i < lTrolleyRoot.childCount; i++)
		{
			lAssemblyRoot = lTrolleyRoot.GetChild(i);
			if(lAssemblyRoot != null)
			{
				lAssemblyRoot.gameObject.SetActive(false);
			}
		}

		// Child names are a prefix plus the lower-cased part, so Body "Default1" finds
		// "body_default1"; a part with no matching child is left hidden.
		lAssemblyRoot = lTrolleyRoot.FindChild("body_"+m_Body.ToLower());
		if(lAssemblyRoot != null)
		{
			lAssemblyRoot.gameObject.SetActive(true);
		}

		lAssemblyRoot = lTrolleyRoot.FindChild("wheel_"+m_Wheels.ToLower());
		if(lAssemblyRoot != null)
		{
			lAssemblyRoot.gameObject.SetActive(true);
		}

		lAssemblyRoot = lTrolleyRoot.FindChild("rear_"+m_Rear.ToLower());
		if(lAssemblyRoot != null)
		{
			lAssemblyRoot.gameObject.SetActive(true);
		}

		lAssemblyRoot = lTrolleyRoot.FindChild("accessory_"+m_Accessory.ToLower());
		if(lAssemblyRoot != null)
		{
			lAssemblyRoot.gameObject.SetActive(true);
		}
		// Cleared last so an owner polling Modified applies each change once.
		m_Modified = false;
	}

	/// <summary>
	/// Convert the config info into a JSON string that we can use for caching.
	/// </summary>
	/// <returns>JSON encoded TrolleyConfiguration</returns>
	public string Serialize()
	{
		Dictionary<string, object> lJSONParts = new Dictionary<string, object>();
		lJSONParts.Add("Body", m_Body);
		lJSONParts.Add("Wheels", m_Wheels);
		lJSONParts.Add("Rear", m_Rear);
		lJSONParts.Add("Accessory", m_Accessory);

		// Encode the overall data blob into a JSON format.
		return Json.Serialize(lJSONParts);
	}

	/// <summary>
	/// Reset the trolley to the default set of parts.
	/// </summary>
	public void RestoreToDefaults()
	{
		// Set through the properties, so a restored configuration reports Modified until the next
		// Apply.
		Body = "default1";
		Wheels = "default";
		Rear = "default";
		Accessory = "default";
	}

	/// <summary>
	/// Make a new TrolleyConfiguration object with the default values.
	/// </summary>
	/// <returns>A new TrolleyConfiguration</returns>
	public static TrolleyConfiguration Default()
	{
		TrolleyConfiguration lConfig = new TrolleyConfiguration();
		lConfig.RestoreToDefaults();
		return lConfig;
	}

	/// <summary>
	/// Check if this trolley config object contains all the parts currently unlocked.
	/// If not - you probably shouldn't use it.
	/// </summary>
	public bool IsValidConfig()
	{
		// The check short-circuits, so the first locked part ends it and the later unlock lists
		// are not loaded yet.
		return (	IsBodyUnlocked(m_Body) &&
					IsWheelUnlocked(m_Wheels) &&
					IsRearUnlocked(m_Rear) &&
					IsAccessoryUnlocked(m_Accessory)
		);
	}

	public void DestroyUnused(Transform lTrolleyRoot)
	{
		List<GameObject> lSelectedForDestruction = new List<GameObject>();

		for(int i = 0; i < lTrolleyRoot.childCount; i++)
		{
			Transform lAssemblyRoot = lTrolleyRoot.GetChild(i);
			// activeInHierarchy is also false when the trolley root itself is hidden, so calling
			// this on a hidden trolley selects every child.
			if(lAssemblyRoot != null && !lAssemblyRoot.gameObject.activeInHierarchy)
			{
				lSelectedForDestruction.Add(lAssemblyRoot.gameObject);
			}
		}

		// Stage |2| - Destroy all gameObjects.
		for(int i = 0; i < lSelectedForDestruction.Count; i++)
		{
			MonoBehaviour.Destroy(lSelectedForDestruction[i]);
		}
	}

	// Unlocked part checking.
	public static bool IsBodyUnlocked(string lBodyID)
	{
		if(m_BodyUnlocks == null)
		{
			// The list is fetched only on the first call; later calls use the cached copy.
			m_BodyUnlocks = User.Instance.GetTrolleyUnlockList("TrolleyBodyUnlocks");
		}
		return _InternalUnlockCheck(lBodyID, m_BodyUnlocks);
	}

	public static bool IsWheelUnlocked(string lWheelID)
	{
		if(m_WheelUnlocks == null)
		{
			m_WheelUnlocks = User.Instance.GetTrolleyUnlockList("TrolleyWheelsUnlocks");
		}
		return _InternalUnlockCheck(lWheelID, m_WheelUnlocks);
	}

	public static bool IsRearUnlocked(string lRearID)
	{
		if(m_RearUnlocks == null)
		{
			m_RearUnlocks = User.Instance.GetTrolleyUnlockList("TrolleyRearUnlocks");
		}
		return _InternalUnlockCheck(lRearID, m_RearUnlocks);
	}

	public static bool IsAccessoryUnlocked(string lAccessoryID)
	{
		if(m_AccessoryUnlocks == null)
		{
			m_AccessoryUnlocks = User.Instance.GetTrolleyUnlockList("TrolleyAccessoryUnlocks");
		}
		return _InternalUnlockCheck(lAccessoryID, m_AccessoryUnlocks);
	}

	private static bool _InternalUnlockCheck(string lPartID, List<string>lUnlockList)
	{
		// Ordinal, case-insensitive match, so "Chrome" and "chrome" count as the same part; an
		// empty list unlocks nothing.
		for(int i = 0; i < lUnlockList.Count; i++)
		{
			if(lUnlockList[i].Equals(lPartID, System.StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
		}
		return false;
	}

	public static void UnlockBody(string lBodyID)
	{
		if(m_BodyUnlocks == null)
		{
			m_BodyUnlocks = User.Instance.GetTrolleyUnlockList("TrolleyBodyUnlocks");
		}

		// Adding is skipped when the exact name is already listed, so the setting is rewritten
		// only when the list grows.
		if(!m_BodyUnlocks.Contains(lBodyID))
		{
			m_BodyUnlocks.Add(lBodyID);
			// The whole list is stored as a JSON array under the same key it was loaded from.
			User.Instance.SetSetting("TrolleyBodyUnlocks", Json.Serialize(m_BodyUnlocks));
		}
	}

	public static void UnlockWheel(string lWheelID)
	{
		if(m_WheelUnlocks == null)
		{
			m_WheelUnlocks = User.Instance.GetTrolleyUnlockList("TrolleyWheelsUnlocks");
		}

		if(!m_WheelUnlocks.Contains(lWheelID))
		{
			m_WheelUnlocks.Add(lWheelID);
			User.Instance.SetSetting("TrolleyWheelsUnlocks", Json.Serialize(m_WheelUnlocks));
		}
	}

	public static void UnlockRear(string lRearID)
	{
		if(m_RearUnlocks == null)
		{
			m_RearUnlocks = User.Instance.GetTrolleyUnlockList("TrolleyRearUnlocks");
		}

		if(!m_RearUnlocks.Contains(lRearID))
		{
			m_RearUnlocks.Add(lRearID);
			User.Instance.SetSetting("TrolleyRearUnlocks", Json.Serialize(m_RearUnlocks));
		}
	}

	/// <summary>
	/// Same pattern as UnlockBody, using the accessory list and its settings key.
	/// </summary>
	public static void UnlockAccessory(string lAccessoryID)
	{
		if(m_AccessoryUnlocks == null)
		{
			m_AccessoryUnlocks = User.Instance.GetTrolleyUnlockList("TrolleyAccessoryUnlocks");
		}

		if(!m_AccessoryUnlocks.Contains(lAccessoryID))
		{
			m_AccessoryUnlocks.Add(lAccessoryID);
			User.Instance.SetSetting("TrolleyAccessoryUnlocks", Json.Serialize(m_AccessoryUnlocks));
		}
	}
}
