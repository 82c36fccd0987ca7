/*
 * Shows remaining life as a row of images: damage shrinks slots and plays a damage effect, and
 * cure regrows them with a cure effect and a sound. isLife records which slots are showing, so
 * repeated damage never re-shrinks a slot, and a finished cure marks its slot as showing again.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerLife : SingletonMonoBehaviour<PlayerLife>
{
    [SerializeField]
    private List<Image> lifeImage;
    [SerializeField]
    private List<ParticleSystem> effCure;
    [SerializeField]
    private List<ParticleSystem> effDamage;
    [SerializeField]
    private int maxLife;
    private bool[] isLife = new bool[] { true, true, true };

    public void PlayerDamage(int life)
    {
        // life is what remains, so with maxLife 3 and life 1, slots 0 and 1 are hidden.
        for (var n = 0; n < (maxLife - life); n++)
        {
            if (isLife[n])
            {
                LifeTween(n);
                isLife[n] = false;
            }
        }
    }
    private void LifeTween(int num)
    {
        lifeImage[num].transform.DOScale(new Vector3(0f, 0f, 1f), 0.2f).OnStart(() =>
        {
            effDamage[num].Play();
            return;
        });
    }
    public void PlayerCure(int life)
    {
        this.StartCoroutine("CureProduction", life);
    }

    IEnumerator CureProduction(int life)
    {
        int Num = 0;
        bool end = false;
        for (int i = 0; i < life; i++)
        {
            // Refills from the last slot backward, so with maxLife 3 and life 2, slots 2 then 1
            // are restored.
            Num = maxLife - 1 - i;
            end = true;
            lifeImage[Num].transform.DOScale(new Vector3(1f, 1f, 1f), 0.2f).OnStart(() =>
            {
                effCure[Num].gameObject.SetActive(true);
                return;
            }).OnComplete(() =>
               {
                end = false;
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE_start_product", 0);
                isLife[Num] = true;
                return;
            }); ;
            // Waits until the tween's OnComplete clears end, so slots regrow one at a time.
            while (end)
            {
                yield return null;
            }
        }
    }
}
