/*
 * Shared base for shop menus: keeps the gold label current and gives subclasses the InitMenu and
 * OnSelectionChanged hooks.
 */
using UnityEngine;
using System.Collections;
using EvneDor.MiderelTrollRace.StoreItems;

public class PurchaseMenuBase<T> : FadeableMenu<T> where T : class
{
#pragma warning disable 0649
	[SerializeField] protected UILabel m_UserGoldLabel;
	[SerializeField] protected ScrollingSelectionList m_ListDisplay;

	[SerializeField] protected SelectableListItem m_ItemTemplate;
#pragma warning restore 0649

	bool m_StartCalled;

	void Start()
	{
		UpdateGold();
		m_ListDisplay.SetSelectionCallback(OnSelectionChanged);
		m_StartCalled = true;

		// Refreshes the gold once per second after a one-second delay; OnDisable cancels it.
		InvokeRepeating("UpdateGold", 1.0f, 1.0f);
	}

	public virtual void OnEnable()
	{
		UpdateGold();

		StartCoroutine(_Init());

	}

	void OnDisable()
	{
		CancelInvoke("UpdateGold");
	}

	/// <summary>
	/// On first activation Unity runs OnEnable before Start, so InitMenu waits until Start has
	/// wired the selection callback.
	/// </summary>
	IEnumerator _Init()
	{
		while(!m_StartCalled)
		{
			yield return null;
		}

		InitMenu();
	}

	protected virtual void InitMenu()
	{
	}

	public void BuyGoldPressed()
	{
		CombinedShop.Instance.SetStoreGold();
	}

	public virtual void OnSelectionChanged(SelectableListItem lSelected)
	{
	}

	protected void UpdateGold()
	{
		if(m_UserGoldLabel != null)
		{
			m_UserGoldLabel.text = User.Instance.CurrentGold.ToString();
		}
	}
}
