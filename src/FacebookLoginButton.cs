/*
 * Starts the Facebook flow through SceneLoader when its login button is pressed.
 */
using UnityEngine;
using Facebook.Unity;
using UnityEngine.UI;


public class FacebookLoginButton : MonoBehaviour {
    void Awake()
    {

    }

	void Start () {
	
	}

    #region Button_Actions

    public void FacebookLogin()
    {
        MonoSingleton<SceneLoader>.Instance.StartFacebook();
    }

    #endregion

    void OnDestroy()
    {
        UIFacebookBackGround _backWindow =
            UIMainController.Instance.GetWindow<UIFacebookBackGround>("BackForFb");

        // On destruction, detaches the BackForFb window's native-login close callback from the
        // login event.
        FacebookActions.OnFbLogin -= _backWindow.CloseFbNativeLoginWindowCallBack;
    }
}
