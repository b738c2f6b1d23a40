using UnityEngine;

/// <summary>
/// The popup window: a message alone, or with OK, or with OK and Cancel. The buttons call
/// OnOkClicked and OnCancelClicked, which hide the popup and run the given delegate.
/// </summary>
public class PopupController : MonoBehaviour
{
	public UILabel TitleLbl;
	public UILabel MessageLbl;
	public UILabel OkLbl;
	public UILabel CancelLbl;

	private EventDelegate onOk;
	private EventDelegate onCancel;

	public void showPopupMessage(string title, string message)
	{
		showPopupOkCancel(title, message, null, null, null, null);
	}

	public void showPopupOkSingle(string title, string message, string okText, EventDelegate ok)
	{
		showPopupOkCancel(title, message, okText, null, ok, null);
	}

	public void showPopupOkCancel(string title, string message, string okText, string cancelText, EventDelegate ok, EventDelegate cancel)
	{
		TitleLbl.text = title;
		MessageLbl.text = message;
		OkLbl.text = okText;
		CancelLbl.text = cancelText;
		OkLbl.gameObject.SetActive(okText != null);
		CancelLbl.gameObject.SetActive(cancelText != null);
		onOk = ok;
		onCancel = cancel;
		gameObject.SetActive(true);
		Debug.Log("Mostrando popup: " + title);
	}

	public void hidePopup()
	{
		gameObject.SetActive(false);
	}

	public void OnOkClicked()
	{
		hidePopup();
		if (onOk != null)
			onOk.Execute();
	}

	public void OnCancelClicked()
	{
		hidePopup();
		if (onCancel != null)
			onCancel.Execute();
	}
}
