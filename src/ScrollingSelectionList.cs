/*
 * Hosts selectable rows in a scrollable table and keeps at most one of them selected.
 * CreateItemDisplay wires each row's select and deselect callbacks back into _SelectionChanged.
 * That method deselects the previous row, forwards the event to the owner set by
 * SetSelectionCallback, and keeps repositioning the table for a short time while the row changes
 * size.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ScrollingSelectionList : MonoBehaviour
{
    [SerializeField]
    private UIScrollView m_ScrollView;
    [SerializeField]
    private UITable m_ContentsTable;

    List<SelectableListItem> m_Items;
    SelectableListItem m_SelectedItem;

    Action<SelectableListItem> m_OnSelectionChanged;
    /// <summary>
    /// Must be set before any row is selected, because it is invoked without a null check.
    /// </summary>
    public void SetSelectionCallback( Action<SelectableListItem> lCallback )
    {
        m_OnSelectionChanged = lCallback;
    }

    public void ClearList()
    {
        Generic.DestroyChildren( m_ContentsTable.gameObject );
    }

    public SelectableListItem CreateItemDisplay( SelectableListItem lTemplate )
    {
        SelectableListItem lSlot = (SelectableListItem)SelectableListItem.Instantiate( lTemplate );

        Generic.ObjectAttach( lSlot.transform, m_ContentsTable.transform );

        lSlot.gameObject.layer = LayerMask.NameToLayer( "UI" );

        // Both events go to the same handler, which tells them apart by comparing the row with the
        // current selection.
        lSlot.OnSelect = _SelectionChanged;
        lSlot.OnDeselect = _SelectionChanged;

        // Lets drags that start on the row scroll the view.
        UIDragScrollView lDragView = lSlot.gameObject.AddComponent<UIDragScrollView>();
        lDragView.scrollView = m_ScrollView;

        return lSlot;
    }

    public void AddItem( Transform lTransform )
    {
        Generic.ObjectAttach( lTransform, m_ContentsTable.transform );
    }

    public void RefreshDisplay()
    {
        m_ContentsTable.repositionNow = true;
        m_ContentsTable.Reposition();
    }

    private void _SelectionChanged( SelectableListItem lSelectedItem )
    {
        // Example: selecting B while A is selected. A.Deselect re-enters here with A, which is
        // still current, so the selection is cleared and the owner is told about A. Back in the
        // outer call, B becomes current and the owner is told about B.
        if( lSelectedItem == m_SelectedItem )
        {
            m_SelectedItem = null;
        }
        else
        {
            if( m_SelectedItem != null )
            {
                m_SelectedItem.Deselect();
            }
            m_SelectedItem = lSelectedItem;
        }
        StartCoroutine( _DelayedReposition() );

        m_OnSelectionChanged( lSelectedItem );
    }

    private IEnumerator _DelayedReposition()
    {
        // Repositions every frame for about 0.1 seconds (around six frames at 60 fps), refitting
        // the selected row's collider each time.
        float lTime = 0.1f;

        while( lTime > 0 )
        {
            lTime -= Time.deltaTime;

            if( m_SelectedItem != null )
            {
                m_SelectedItem.UpdateBounds();
            }

            m_ContentsTable.repositionNow = true;
            m_ContentsTable.Reposition();

            yield return null;
        }
    }

}
