/*
 * Title-menu modal whose agreement action loads the ModalAgreement prefab from Resources, places
 * it under this object and opens it with InitModal.
 */
using TALLENEX.Prefs;
using UnityEngine;

public class ModalTitleMenu : ModalBase
{
    public void OnPushAgreement()
    {
        GameObject modalObj = Instantiate(Resources.Load("Prefabs/ModalAgreement"), gameObject.transform) as GameObject;
        modalObj.GetComponent<ModalBase>().InitModal();
    }
}
