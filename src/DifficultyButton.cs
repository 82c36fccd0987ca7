/*
 * Presents one difficulty choice: SetImage applies its serialized sprite, SetSelect and
 * SetNotSelect switch between full and dimmed tint, and SetClearFlag reveals the flower image.
 */
using UnityEngine;
using UnityEngine.UI;
using Master;

public class DifficultyButton : ButtonBase {

	[SerializeField] Button button;
	[SerializeField] Image flower;
    [SerializeField] ParticleSystem particle;
	[SerializeField] Sprite sprite;

	// 設定する画像の設定
	public void SetImage () {
		SetButtonImage(sprite);
	}
		
	// 選択されている時の表示設定
	public void SetSelect () {
		buttonImage.color = Color.white;
        particle.Play();
	}

	// 選択されていない時の表示設定
	public void SetNotSelect () {
		// Unselected buttons are dimmed to about 47 percent grey at full opacity.
		buttonImage.color = new Color(0.47f, 0.47f, 0.47f, 1.0f);
	}

	// クリアしているか
	public void SetClearFlag () {
		flower.gameObject.SetActive (true);
	}
}
