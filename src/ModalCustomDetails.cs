/*
 * Detail popup for an item identified by dataId; confirming passes that id to the callback and
 * then closes. Call SetDataId before SetImage, because the image rotation depends on dataId.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ModalCustomDetails : ModalBase
{
	[SerializeField]
	private Text title;

	[SerializeField]
	private Text fraverText;

	[SerializeField]
	private Image detailsImage;

	[SerializeField]
	private Button cangeButton;

	private int dataId;

	private Action<int> callback;

	public void ChangeData()
	{
		if (callback != null)
		{
			callback(dataId);
		}
		Decision();
	}

	public void SetTitle(string str)
	{
		title.text = str;
	}

	public void SetFraverText(string str)
	{
		fraverText.text = str;
	}

	public void SetImage(Sprite sprite)
	{
		ACDebug.Log(sprite.name, 1);
		if (dataId == 1)
		{
			// For id 1 the image turns -50 degrees around z; other ids keep whatever rotation the
			// image already has.
			detailsImage.transform.rotation = Quaternion.Euler(0f, 0f, -50f);
		}
		detailsImage.sprite = sprite;
		// Resizes the image to the sprite's pixel size.
		detailsImage.SetNativeSize();
	}

	public void SetCallBack(Action<int> callback)
	{
		this.callback = callback;
	}

	public void SetDataId(int id)
	{
		dataId = id;
	}

	public void SetButtonInteractable(bool interactable)
	{
		cangeButton.interactable = interactable;
		if (!interactable)
		{
			detailsImage.color = new Color(0f, 0f, 0f, 0.8f);
		}
	}
}
