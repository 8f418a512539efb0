/*
 * Menu dialog that also shows one sprite, created from its own prefab in Resources.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageMenuDialog : MenuDialog
{
    public Image image;

    /// <summary>
    /// Hides MenuDialog.CreateInstance so callers get this subtype from the
    /// "Prefab/ui/ImageMenuDialog" prefab.
    /// </summary>
    public static new ImageMenuDialog CreateInstance()
    {
        GameObject imageMenuDialogBase = (GameObject)Resources.Load("Prefab/ui/ImageMenuDialog");

        GameObject obj = GameObject.Instantiate<GameObject>(imageMenuDialogBase);
        return obj.GetComponent<ImageMenuDialog>();
    }

    public void SetImage(Sprite sprite)
    {
        image.sprite = sprite;
        // Sizes the layout to the sprite's pixel rect so the image is never drawn smaller than the
        // sprite. The Image must carry a LayoutElement.
        LayoutElement layoutElement = image.GetComponent<LayoutElement>();
        layoutElement.minWidth = sprite.rect.width;
        layoutElement.minHeight = sprite.rect.height;
    }
}
