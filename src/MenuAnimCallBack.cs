/*
 * Lets an object handed to a menu animation be told when that animation finishes.
 */
using UnityEngine;

public interface MenuAnimCallBack {
    void MenuAnimFinished();
}
