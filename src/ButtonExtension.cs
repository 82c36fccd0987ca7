/*
 * Replaces a button's script-added click listeners with one action, which is checked for null when
 * the button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public static class ButtonExtension {

    //ボタンを押して行う行動を決める
    public static void SetAction(this Button buttn, Action action){
        buttn.onClick.RemoveAllListeners();
        buttn.onClick.AddListener (() => {
            if(action != null) {
                action();
            }
        });

    }

}
