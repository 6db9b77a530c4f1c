/*
 * The window that shows the characters' lines during a cut-scene; OpenCutScene opens it.
 */
public class UICharacterDialogueWindow : UIBaseWindow
{
    public void OpenCutScene()
    {
        OpenWindow();
    }
}
