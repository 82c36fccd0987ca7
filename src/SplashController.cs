/*
 * Runs the splash logos. Each image starts transparent at 95% scale. After 0.5 s of real time it
 * fades to white over 2 s and grows to full size over 3 s. After 3 more seconds the images start a
 * 0.5 s fade out. trLogoArray is indexed in step with imgLogoArray, so it must be at least as
 * long.
 */
using TALLENEX.Color;
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SplashController : MonoBehaviour
{
    [SerializeField] private Image[] imgLogoArray;
    [SerializeField] private Transform[] trLogoArray;

    void Start()
    {
        for(int i = 0; i < imgLogoArray.Length; i++)
        {
            imgLogoArray[i].color = ACColor.transparent;
            trLogoArray[i].localScale = new Vector3(0.95f, 0.95f, 1.0f);
        }

        StartCoroutine(Splash());
    }

    private IEnumerator Splash()
    {
        yield return new WaitForSecondsRealtime(0.5f);

        for (int i = 0; i < imgLogoArray.Length; i++)
        {
            imgLogoArray[i].DOColor(Color.white, 2.0f);
            trLogoArray[i].DOScale(Vector3.one, 3.0f);
        }


        yield return new WaitForSecondsRealtime(3.0f);

        for (int i = 0; i < imgLogoArray.Length; i++)
        {
            imgLogoArray[i].DOColor(ACColor.transparent, 0.5f);
        }

        // The title scene is requested right after the fade-outs start, without waiting for them
        // to finish.
        GameManager.Instance.LoadScene(SceneName.TITLE);
    }
}
