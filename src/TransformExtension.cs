/*
 * Resets a Transform to the origin, with no rotation and unit scale, either locally or in world
 * space.
 */
using UnityEngine;

public static class TransformExtension {

    //Transformの情報をリセット
    public static void Reset(this Transform transform, bool isLocal = false) {

        if(isLocal) {
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;

        } else {
            transform.position  = Vector3.zero;
            transform.rotation = Quaternion.identity;
            // World scale can't be assigned directly, so each local axis is divided by lossyScale;
            // for example, local 1 under a parent with scale 2 becomes 0.5, which gives a world
            // scale of 1.
            transform.localScale = new Vector3(transform.localScale.x / transform.lossyScale.x, transform.localScale.y / transform.lossyScale.y, transform.localScale.z / transform.lossyScale.z);
        }

    }
}
