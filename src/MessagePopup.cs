/*
 * Shows a modal message with either one button or a confirm/cancel pair and reports the choice
 * through a callback. The static Show methods fill the labels, pick the button group, store
 * exactly one callback and open the panel through UIController. The button handlers call Dismiss,
 * which runs the callback and plays the tweens backwards. When the position tween finishes,
 * TransitionOutComplete hides the panel and raises OnTransitionOutComplete.
 */
using UnityEngine;
using System.Collections.Generic;

public class MessagePopup : SingletonMonoBehaviour<MessagePopup>
{
	private static MessagePopup m_TempInstance;

	[Header("- Labels -")]
#pragma warning disable 0649
	[SerializeField] UILabel m_HeadingLabel;
	[SerializeField] UILabel m_MessageLabel;
	[SerializeField] UILabel m_ConfirmLabel;
	[SerializeField] UILabel m_CancelLabel;
	[SerializeField] UILabel m_ButtonLabel;

	[Header("- Button Groups -")]
	[SerializeField] GameObject m_SingleGroup;
	[SerializeField] GameObject m_DoubleGroup;

	[Header("- Tweens -")]
	[SerializeField] TweenPosition m_PositionTweener;
	[SerializeField] TweenAlpha m_AlphaTweener;
#pragma warning restore 0649

	System.Action<bool> m_YesNoCallback;
	System.Action m_SimpleCallback;
	public System.Action OnTransitionOutComplete;

	/// <summary>
	/// If the singleton isn't registered yet, falls back to the popup found through UIController's
	/// panel, or by GameObject name when no UIController exists. m_TempInstance holds that fallback
	/// and is cleared once the singleton exists.
	/// </summary>
	static MessagePopup SafeInstance
	{
		get
		{
			if(SingletonMonoBehaviour<MessagePopup>.Instance == null)
			{
				if(SingletonMonoBehaviour<UIController>.Instance != null)
				{
					m_TempInstance = SingletonMonoBehaviour<UIController>.Instance.GetPanel("MessagePopup").GetComponent<MessagePopup>();
					return m_TempInstance;
				}
				else
				{
					m_TempInstance = GameObject.Find("MessagePopup").GetComponent<MessagePopup>();
					return m_TempInstance;
				}
			}
			m_TempInstance = null;
			return SingletonMonoBehaviour<MessagePopup>.Instance;
		}
	}

	public static void ShowMessage(string lHeading, string lMessage, string lButton, System.Action lCallback = null)
	{
		SafeInstance.m_HeadingLabel.text = lHeading;
		SafeInstance.m_MessageLabel.text = lMessage;
		SafeInstance.m_ButtonLabel.text = lButton;

		SafeInstance.m_SingleGroup.SetActive(true);
		SafeInstance.m_DoubleGroup.SetActive(false);

		// Clears any TransitionOutComplete hook left by an earlier dismissal, so a pending
		// fade-out can't hide this new message.
		SafeInstance.m_PositionTweener.onFinished = null;
		SafeInstance.m_AlphaTweener.onFinished = null;

		SafeInstance.m_SimpleCallback = lCallback;
		SafeInstance.m_YesNoCallback = null;

		if(SingletonMonoBehaviour<UIController>.Instance != null)
		{
			SingletonMonoBehaviour<UIController>.Instance.DisplayPanel("MessagePopup", true);
		}
	}

	public static void ShowYesNoMessage(string lHeading, string lMessage, string lConfirm, string lCancel, System.Action<bool> lCallback)
	{
		SafeInstance.m_HeadingLabel.text = lHeading;
		SafeInstance.m_MessageLabel.text = lMessage;
		SafeInstance.m_ConfirmLabel.text = lConfirm;
		SafeInstance.m_CancelLabel.text = lCancel;

		SafeInstance.m_SingleGroup.SetActive(false);
		SafeInstance.m_DoubleGroup.SetActive(true);
		SafeInstance.m_SimpleCallback = null;
		SafeInstance.m_YesNoCallback = lCallback;

		SafeInstance.m_PositionTweener.onFinished = null;
		SafeInstance.m_AlphaTweener.onFinished = null;

		if(SingletonMonoBehaviour<UIController>.Instance != null)
		{
			SingletonMonoBehaviour<UIController>.Instance.DisplayPanel("MessagePopup", true);
		}
	}

	public void ConfirmCallback()
	{
		Dismiss(true);
	}

	public void CancelCallback()
	{
		Dismiss(false);
	}

	private void Dismiss(bool lReturnValue)
	{
		SafeInstance.m_PositionTweener.onFinished = new List<EventDelegate>{ new EventDelegate(TransitionOutComplete)};

		m_PositionTweener.PlayReverse();
		m_PositionTweener.ResetToBeginning();

		m_AlphaTweener.PlayReverse();
		m_AlphaTweener.ResetToBeginning();
		
		// The callback runs when the dismissal starts, before the fade-out ends, and is cleared so
		// it fires at most once.
		if(m_YesNoCallback != null)
		{
			m_YesNoCallback(lReturnValue);
			m_YesNoCallback = null;
		}
		else if(m_SimpleCallback != null)
		{
			m_SimpleCallback();
			m_SimpleCallback = null;
		}
	}

	void TransitionOutComplete()
	{
		if(SingletonMonoBehaviour<UIController>.Instance != null)
		{
			SingletonMonoBehaviour<UIController>.Instance.DisplayPanel("MessagePopup", false);
		}
		else
		{
			gameObject.SetActive(false);
		}

		// Removing the hook stops a later replay of the tween from hiding the popup again.
		SafeInstance.m_PositionTweener.onFinished = null;

		if(OnTransitionOutComplete != null)
		{
			OnTransitionOutComplete();
		}
	}


}
