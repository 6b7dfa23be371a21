/*
 * Base row for scrolling lists. It swaps between a selected and a deselected group of objects,
 * refits its BoxCollider to its widgets, and reports changes through OnSelect and OnDeselect. The
 * assigned selection button is rewired on each change, so one press selects and the next
 * deselects. Subclasses extend OnItemSelected and OnItemDeselected and set m_Data for the list
 * owner.
 */
using UnityEngine;
using System;

public class SelectableListItem : MonoBehaviour
{
    

    [Header( "- Selection Groups -" )]
    [SerializeField]
    private GameObject m_SelectedGroup;
    [SerializeField]
    private GameObject m_DeselectedGroup;

    /// <summary>
    /// Filled by subclasses and exposed read-only as Data.
    /// </summary>
    protected object m_Data;
    public object Data
    {
        get { return m_Data; }
    }

    /// <summary>
    /// Header rows turn this off. It blocks Select but not Deselect.
    /// </summary>
    bool m_Selectable = true;

    BoxCollider m_Collider;

    Action<SelectableListItem> m_SelectedCallback;
    public Action<SelectableListItem> OnSelect
    {
        get { return m_SelectedCallback; }
        set { m_SelectedCallback = value; }
    }

    Action<SelectableListItem> m_DeselectedCallback;
    public Action<SelectableListItem> OnDeselect
    {
        get { return m_DeselectedCallback; }
        set { m_DeselectedCallback = value; }
    }

    [SerializeField]
    EventDelegate[] m_OnToggle;
    [SerializeField]
    UIButton m_SelectionButton;

    public void Select()
    {
        if( m_Selectable )
        {
            // The visual swap runs first, then the collider is refit to the new size, then the
            // toggle events run, and the callback comes last.
            OnItemSelected();

            UpdateBounds();
            for( int i = 0; i < m_OnToggle.Length; i++ )
            {
                if( m_OnToggle[ i ] != null )
                {
                    m_OnToggle[ i ].Execute();
                }
            }

            if( m_SelectedCallback != null )
            {
                m_SelectedCallback( this );
            }
        }
    }

    public void UpdateBounds()
    {
        if( m_Collider == null )
        {
            m_Collider = GetComponent<BoxCollider>();
        }

        // Does nothing if there is no BoxCollider.
        if( m_Collider != null )
        {
            // Fits the collider to the bounds of all widgets under this row, measured in this
            // row's space.
            Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds( transform );
            m_Collider.size = bounds.size;
            m_Collider.center = bounds.center;
        }
    }

    public void Deselect()
    {
        OnItemDeselected();
        for( int i = 0; i < m_OnToggle.Length; i++ )
        {
            if( m_OnToggle[ i ] != null )
            {
                m_OnToggle[ i ].Execute();
            }
        }
        if( m_DeselectedCallback != null )
        {
            m_DeselectedCallback( this );
        }

        // Unlike in Select, the collider is refit after the callbacks have run.
        UpdateBounds();
    }

    public void SetSelectable( bool lSelectable )
    {
        m_Selectable = lSelectable;
    }

    public virtual void OnItemSelected()
    {
        if( m_SelectedGroup != null )
        {
            m_SelectedGroup.SetActive( true );
        }

        if( m_DeselectedGroup != null )
        {
            m_DeselectedGroup.SetActive( false );
        }

        if( m_SelectionButton != null )
        {
            // While the row is selected, the button's only click action is Deselect, and any other
            // handlers on it are replaced.
            m_SelectionButton.onClick = new System.Collections.Generic.List<EventDelegate>() { new EventDelegate( Deselect ) };
        }
    }

    public virtual void OnItemDeselected()
    {
        if( m_SelectedGroup != null )
        {
            m_SelectedGroup.SetActive( false );
        }
        if( m_DeselectedGroup != null )
        {
            m_DeselectedGroup.SetActive( true );
        }

        if( m_SelectionButton != null )
        {
            // Rewires the button back to Select, again replacing any other handlers.
            m_SelectionButton.onClick = new System.Collections.Generic.List<EventDelegate>() { new EventDelegate( Select ) };
        }
    }
}
