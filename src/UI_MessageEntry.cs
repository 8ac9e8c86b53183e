/*
 * An inbox row for one gift: shows the sender's name and, when opened, asks the social screen to
 * open that gift by message id.
 */
using UnityEngine;

public class UI_MessageEntry : MonoBehaviour
{
	[SerializeField]
	private UILocLabelBase senderNameLabel;

	private int msgId;

	private UI_Social socialScreen;

	public void Init(UI_Social _socialScreen, GiftResult _gift)
	{
		senderNameLabel.SetTextDirectly(_gift.senderName);
		msgId = _gift.msgId;
		socialScreen = _socialScreen;
	}

	public void Open()
	{
		socialScreen.OpenGift(msgId);
	}
}
