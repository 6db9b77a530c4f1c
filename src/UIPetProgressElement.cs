/*
 * One numbered step of the pet unlock progress strip: a top, bottom or centre step (the centre
 * one shows the pet), its number, and a mark once the step is passed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIPetProgressElement : MonoBehaviour
{
    public enum PrElementType
    {
        Top,
        Bottom,
        Center
    }

    public GameObject topElement;
    public GameObject bottomElement;
    public GameObject centerElement;
    public GameObject passedMark;
    public TMP_Text valueText;
    public Image petImage;

    public void ChangeStatusToPassed()
    {
        passedMark.SetActive(true);
    }

    public void SetTextValue(string value)
    {
        valueText.text = value;
    }

    public void SetElementType(PrElementType type)
    {
        topElement.SetActive(type == PrElementType.Top);
        bottomElement.SetActive(type == PrElementType.Bottom);
        centerElement.SetActive(type == PrElementType.Center);
    }

    public void SetPetSprite(Sprite sprite)
    {
        petImage.sprite = sprite;
    }
}
