/*
 * On start, immediately asks GameManager to load the game scene.
 */
using UnityEngine;

public class LoadGameController : SingletonMonoBehaviour<LoadGameController> {
    private void Start() {
        GameManager.Instance.LoadScene(SceneName.GAME);
    }
}
