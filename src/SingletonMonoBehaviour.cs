using UnityEngine;

/// <summary>
/// The first instance to Awake becomes Instance and survives scene loads; later ones only log a
/// warning.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : class
{
	private static T m_Instance;
    public static T Instance { get { return m_Instance; } }
	
	protected GameObject	m_GameObject;
	protected Transform		m_Transform;
	
    public virtual void Awake()
	{
        // if for some reason we are already defined and this instance is different, skip this one
        if (m_Instance != null && this as T != m_Instance)
		{
			Debug.LogWarning(string.Format("[Singleton]{0}.Awake DEFINED", GetType().Name));
            // Returning here leaves m_Transform and m_GameObject unset on the duplicate.
            return;
        }
		
        // store instance
        m_Instance = this as T;
		
		// cache objects
		m_Transform 	= transform;
		m_GameObject 	= gameObject;
		
		// keep this object
		DontDestroyOnLoad(gameObject);
    }
}
