using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Draws the dragged item's sprite on its own overlay canvas above the pointer.
/// </summary>
public class ItemInHandManager : FENTATRA.General.DesingPatterns.MonoSingleton<ItemInHandManager> {

    /// <summary>
    /// A wrong target dims the icon to white divided by 1.6, about 0.625 on every channel including
    /// alpha.
    /// </summary>
    private static Color TintNotCorrect = Color.white / 1.6f;
    private static Color TintCorrect = Color.white;
    private static float ItemSizeByScreen = 0.15f;

    private bool currentlyHandling = false, handlingItemCorrectUse = false;

    private Image ItemInHandImage;

    private Vector3 Position = new Vector3(0, 0, 0);
    private Vector2 Size = new Vector2(0, 0);

    /// <summary>
    /// Returns the larger screen side, so the icon has the same size in portrait and landscape.
    /// </summary>
    private int ScreenWidthSpecial
    {
        get
        {
            if (Screen.width >= Screen.height)
            {
                return Screen.width;
            }
            else
            {
                return Screen.height;
            }
        }
    }

    /// <summary>
    /// Sorting order 1 places this overlay above canvases at order 0.
    /// </summary>
    public override void Init()
    {
        base.Init();

        Canvas itemCanvas = new GameObject("ItemInHandCanvas", typeof(Canvas)).GetComponent<Canvas>();
        itemCanvas.sortingOrder = 1;
        itemCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        itemCanvas.pixelPerfect = true;

        ItemInHandImage = new GameObject("ItemInHandImage", typeof(Image)).GetComponent<Image>();
        ItemInHandImage.transform.SetParent(itemCanvas.transform);
        ItemInHandImage.enabled = false;
    }

    /// <summary>
    /// When the player starts draging an item, after a click the system will still handle the Item if he places the mouse near a point where he can interact with that item: UpdateHandling()
    /// </summary>
    /// <param name="pos"> Screen position of the pointer </param>
    public void UpdateHandling(Vector2 pos)
    {
        // Size and position are applied only on drag or correct-use updates, never in Show.
        ItemInHandImage.enabled = currentlyHandling;
        
        if (currentlyHandling)
        {
            if (handlingItemCorrectUse)
            {
                ItemInHandImage.color = TintCorrect;
            }
            else
            {
                ItemInHandImage.color = TintNotCorrect;
            }

            // Example: on a 1920x1080 screen, 1920 * 0.15 = 288 pixels square.
            int size = Mathf.CeilToInt(ScreenWidthSpecial * ItemSizeByScreen);
            Size.Set(size, size);
            // Converts from screen origin at the bottom-left to canvas-centre coordinates. This
            // relies on the image being a direct child of the overlay canvas.
            Position.Set(pos.x - Screen.width / 2, pos.y - Screen.height / 2, 0);

            ItemInHandImage.rectTransform.sizeDelta = Size;
            ItemInHandImage.rectTransform.localPosition = Position;
            
        }
        
    }

    /// <summary>
    /// When the player starts draging an Item you begin handeling the Item : HandlingItem_Show()
    /// </summary>
    /// <param name="texture"> Item texture you want to use </param>
    public void HandlingItem_Show(Sprite texture, bool startingCorrectUse = false)
    {
        // A second Show during an active drag is ignored and keeps the first sprite.
        if (currentlyHandling == false)
        {
            ItemInHandImage.sprite = texture;
            handlingItemCorrectUse = startingCorrectUse;
            currentlyHandling = true;
        }
    }
    /// <summary>
    /// When the player starts draging an Item and it hovers a valid position you begin handeling the Item : HandlingItem_CorrectUse()
    /// </summary>
    public void HandlingItem_CorrectUse(Vector2 pos)
    {
        handlingItemCorrectUse = true;
        UpdateHandling(pos);
    }

    /// <summary>
    /// When the dragged Item leaves a valid position it is no longer handled as a correct use : HandlingItem_NotCorrectUse()
    /// </summary>
    public void HandlingItem_NotCorrectUse()
    {
        handlingItemCorrectUse = false;
    }

    /// <summary>
    /// Call this when the drag process ends.
    /// </summary>
    public void HandlingItem_StopShow()
    {
        currentlyHandling = false;
        handlingItemCorrectUse = false;
        ItemInHandImage.enabled = false;
    }

}
