/*
 * Backdrop for the Facebook login. After opening it waits 0.23 seconds, then invokes OpenCallBack.
 * It closes itself when FacebookActions reports any login result, success or not, and CloseWindow
 * removes that subscription.
 */
using System;
using System.Collections;
using UnityEngine;

public class UIFacebookBackGround : UIBaseWindow
{
    public Action OpenCallBack;

    public override void OpenWindow()
    {
        base.OpenWindow();

        FacebookActions.OnFbLogin += CloseFbNativeLoginWindowCallBack;
        StartCoroutine(WaitForOpen());
    }

    private IEnumerator WaitForOpen()
    {
        yield return new WaitForSeconds(0.23f); // Wait after fade animation 
        if (OpenCallBack != null)
        {
            OpenCallBack(); //call login method 
        }
    }

    public void CloseFbNativeLoginWindowCallBack(bool result)
    {
        CloseWindow();
    }

    public override void CloseWindow()
    {
        base.CloseWindow();
        FacebookActions.OnFbLogin -= CloseFbNativeLoginWindowCallBack;
    }
}
