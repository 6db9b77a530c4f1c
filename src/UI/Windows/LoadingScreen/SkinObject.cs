/*
 * A themed look of the scene loading screen: the skin's name ("default", or a GameSettings themed
 * skin name) and the object that shows it, which carries the window's UITweenWindowAnimation.
 */
using System;
using UnityEngine;

namespace UI.Windows.LoadingScreen
{
    [Serializable]
    public class SkinObject
    {
        public string name;
        public GameObject gObj;
    }
}
