/*
 * Sets the text of two labels together from a single Init call.
 */
using UnityEngine;

public class LabelPair : MonoBehaviour
{
	[SerializeField] private UILabel m_PrimaryLabel;
	[SerializeField] private UILabel m_SecondaryLabel;

	public void Init(string lPrimary, string lSecondary)
	{
		m_PrimaryLabel.text = lPrimary;
		m_SecondaryLabel.text = lSecondary;
	}
}
