using UnityEngine;
using Xunit;

public class UiTests
{
	// A UI root as the scene holds it: panels under the root, the popup wired to its labels, groups and tweens, then UIController.
	static MessagePopup BuildUi(out UIController ui)
	{
		World.Fresh();
		var root = new GameObject("UI Root");
		GameObject Child(GameObject parent, string name)
		{
			var g = new GameObject(name);
			g.transform.parent = parent.transform;
			return g;
		}
		Child(root, "MainMenu").AddComponent<UIPanel>();
		GameObject panel = Child(root, "MessagePopup");
		panel.AddComponent<UIPanel>();
		MessagePopup popup = panel.AddComponent<MessagePopup>();
		foreach (string label in new[] { "m_HeadingLabel", "m_MessageLabel", "m_ConfirmLabel", "m_CancelLabel", "m_ButtonLabel" })
			World.SetField(popup, label, Child(panel, label).AddComponent<UILabel>());
		World.SetField(popup, "m_SingleGroup", Child(panel, "Single"));
		World.SetField(popup, "m_DoubleGroup", Child(panel, "Double"));
		TweenPosition move = panel.AddComponent<TweenPosition>();
		move.duration = 0.25f;
		move.to = new Vector3(0, 100, 0);
		World.SetField(popup, "m_PositionTweener", move);
		World.SetField(popup, "m_AlphaTweener", panel.AddComponent<TweenAlpha>());
		ui = Child(root, "UIController").AddComponent<UIController>();
		return popup;
	}

	// UIBase registers every panel under its root hidden; DisplayPanel shows one and hides it again.
	[Fact]
	public void PanelsAreRegisteredAndShownByName()
	{
		BuildUi(out UIController ui);
		Assert.False(ui.PanelIsOpen("MessagePopup"));
		PlayerLoop.Run(1);
		Assert.True(ui.PanelIsOpen("MainMenu"));
		ui.DisplayPanel("MainMenu", false);
		Assert.False(ui.PanelIsOpen("MainMenu"));
		Assert.Null(ui.GetPanel("NoSuchPanel"));
	}

	// J33: the Yes/No popup shows its texts, answers No at once and hides itself when its tween has run back.
	[Fact]
	public void YesNoPopupAnswersAndHidesAfterItsTween()
	{
		MessagePopup popup = BuildUi(out UIController ui);
		PlayerLoop.Run(1);
		bool? answer = null;
		MessagePopup.ShowYesNoMessage("Buy?", "Spend 200 gold?", "Yes", "No", yes => answer = yes);
		PlayerLoop.Run(20);
		Assert.True(ui.PanelIsOpen("MessagePopup"));
		Assert.Equal("Spend 200 gold?", ((UILabel)World.Field(popup, "m_MessageLabel")).text);
		popup.CancelCallback();
		Assert.False(answer);
		Assert.True(ui.PanelIsOpen("MessagePopup"));
		PlayerLoop.Run(20);
		Assert.False(ui.PanelIsOpen("MessagePopup"));
	}
}
