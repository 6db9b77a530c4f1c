/*
 * An object that a UnityPool hands out and takes back: OnPoolExit runs when the pool hands it out,
 * OnPoolEnter when it is given back.
 */
public interface IUnityPoolable
{
    void OnPoolEnter();

    void OnPoolExit();
}
