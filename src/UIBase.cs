/*
 * Builds a UI singleton base that, at wake, indexes by name every panel and every widget whose
 * name starts with "Managed" under this object's parent, including inactive ones. Later lookups go
 * through these dictionaries and return null for unknown names. Registered panels are switched off
 * at start-up and shown again through DisplayPanel. When names collide, the first object found is
 * kept and an error is logged.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIBase<T> : SingletonMonoBehaviour<T> where T : class
{
	// private members
    protected Dictionary<string,UIPanel>	m_PanelList;
    private Dictionary<string,UISprite>		m_SpriteList;
    private Dictionary<string,UITexture>	m_TextureList;
    private Dictionary<string,UILabel>		m_LabelList;
    private Dictionary<string,UIButton>		m_ButtonList;
	
    public override void Awake()
	{
		// base it
		base.Awake();
		
		// init
		Init();

		GUI.enabled = false;
	}

    // initialises panels
    private void Init()
    {
        // find and store panels
        m_PanelList = new Dictionary<string,UIPanel>();
		// Searching from the parent also picks up sibling hierarchies, and passing true includes
		// panels that are currently inactive.
		UIPanel[] lPanelList = transform.parent.GetComponentsInChildren<UIPanel>(true);
        UIPanel lPanel = null;
        for(int i=0;i<lPanelList.Length;i++)
		{
			lPanel = lPanelList[i];
			if(lPanel.gameObject.tag != "IgnorePanel")
			{
	            // The first panel with a given name wins. A second object with that name is logged
	            // with both hierarchy paths and is not registered.
	            if(m_PanelList.ContainsKey(lPanel.name))
				{
	                // check if the values are the same
	                if(lPanel.gameObject != m_PanelList[lPanel.name].gameObject){
					Debug.LogError(string.Format("Duplicate panel:{0}\nOriginal - {1}\nDuplicate - {2}",
						lPanel.name, Generic.GameObjectPath(m_PanelList[lPanel.name].gameObject), Generic.GameObjectPath(lPanel.gameObject)),lPanel);
				}
	            }else{
	                m_PanelList.Add(lPanel.name, lPanel);
	                // Only newly registered panels are hidden, so every tracked panel starts
	                // closed until DisplayPanel opens it.
	                lPanel.gameObject.SetActive(false);
	            }
			}
        }
		
		m_SpriteList 	= CollectManagedUI<UISprite>();
		m_TextureList 	= CollectManagedUI<UITexture>();
		m_LabelList 	= CollectManagedUI<UILabel>();
		m_ButtonList 	= CollectManagedUI<UIButton>();
	}
	
	// Finds all the UI components that start with 'Managed'
	private Dictionary<string, T2> CollectManagedUI<T2>() where T2 : Component
	{
		Dictionary<string, T2> lList = new Dictionary<string, T2>();
		T2[] lArray = transform.parent.GetComponentsInChildren<T2>(true);
		if(lArray != null)
		{
			for(int i=0;i<lArray.Length;i++)
			{		
				// The name test is a prefix match, so "ManagedScore" is collected and "Score" is
				// not. Duplicate names keep the first component found.
				if(lArray[i].name.StartsWith("Managed"))
				{
					if(!lList.ContainsKey(lArray[i].name))
					{
						lList.Add(lArray[i].name, lArray[i]);
					}else
					{
						// check if the values are the same
	                	if(lArray[i].gameObject != lList[lArray[i].name].gameObject)
							Debug.LogError(string.Format("({0})Duplicate Name = {1}\nOriginal = {2}", lArray.GetType().ToString(), Generic.GameObjectPath(lArray[i].gameObject), Generic.GameObjectPath(lList[lArray[i].name].gameObject)));
	            	}
				}
			}
		}
		return lList;
	}
    
    // Get a panel
    public UIPanel GetPanel(string lName)
    {
        // check if we have one
        if(m_PanelList.ContainsKey(lName))
        {
            return m_PanelList[lName];
        }
        return null;
    }

	// Displays the selected panel
	public UIPanel DisplayPanel(string lName, bool lShow = true)
	{
	    UIPanel lPanel = GetPanel(lName);
	    if(lPanel != null)
	    {
			SelsaVan.Log(string.Format("[UI]DisplayPanel {0} = {1}", lName, lShow.ToString()));
	
			// set
			lPanel.gameObject.SetActive(lShow);
		}
		return lPanel;
	}
	
	// Checks if the selected panel is open
	public bool PanelIsOpen(string lName)
	{
	    UIPanel lPanel = GetPanel(lName);
	    if(lPanel != null)
	    {
			// Uses activeInHierarchy, so a panel that is active itself but sits under an inactive
			// parent counts as closed.
			return lPanel.gameObject.activeInHierarchy;
		}else{
			return false;
		}
	}
	
	public virtual UISprite GetSprite(string lName)
    {
        // check if we have one
        if(m_SpriteList.ContainsKey(lName))
        {
            return m_SpriteList[lName];
        }
        return null;
    }
	
    public virtual UITexture GetTexture(string lName)
    {
        // check if we have one
        if(m_TextureList.ContainsKey(lName))
        {
            return m_TextureList[lName];
        }
        return null;
    }
    
    public virtual UILabel GetLabel(string lName)
    {
        // check if we have one
        if(m_LabelList.ContainsKey(lName))
        {
            return m_LabelList[lName];
        }
        return null;
    }
    
    // Get a button
    public virtual UIButton GetButton(string lName)
    {
        // check if we have one
        if(m_ButtonList.ContainsKey(lName))
        {
            return m_ButtonList[lName];
        }
        return null;
    }
	
	public void DisablePanelCallback()
	{
		// For each of the tweener, button or event trigger currently firing, hides the nearest
		// UIPanel at or above it. With none firing, nothing changes.
		if(UITweener.current != null)	UITweener.current.GetComponentInParent<UIPanel>().gameObject.SetActive(false);
		if(UIButton.current != null)	UIButton.current.GetComponentInParent<UIPanel>().gameObject.SetActive(false);
		if(UIEventTrigger.current != null)	UIEventTrigger.current.GetComponentInParent<UIPanel>().gameObject.SetActive(false);
	}
}
