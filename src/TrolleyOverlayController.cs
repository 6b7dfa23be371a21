/*
 * Keeps one overlay object that starts hidden and is shown or hidden on request. Only the first
 * instance runs the base Awake and hides the inherited m_GameObject.
 */
using UnityEngine;

public class TrolleyOverlayController : SingletonMonoBehaviour<TrolleyOverlayController>
{
    public void Awake()
    {
        if( TrolleyOverlayController.Instance == null )
            {
            base.Awake();
            m_GameObject.SetActive( false );
        }
    }

    public void Activate()
    {
        m_GameObject.SetActive( true );
    }

    public void Deactivate()
    {
        if( m_GameObject != null )
        {
            m_GameObject.SetActive( false );
        }
    }
}
