/*
 * Turns one stored page-area rectangle into an invisible, clickable overlay that tints on hover
 * and reports clicks. Init builds the collider, sprite renderer and mouse listener from the
 * definition and registers itself with the scene's AreaTypePanel. HandleArea first drops events
 * during scene loading, while PageController blocks input, or for the area the panel holds while
 * DrawManager's drawing mode is on. A click then destroys the area when it was made without a page
 * number, or raises a game or image event for the page worked out from the area's side.
 */
using UnityEngine;
using EduUtils.Events;
using EduUtils.Interface.Navigation;
using UnityEngine.Events;

public class AreaHandler : MonoBehaviour
{
    public SpriteRenderer areaRenderer;
    public BoxCollider2D areaCollider;
    public Sprite areaSprite;

    /// <summary>
    /// Raised just before a page-less area destroys itself on click; DrawRectController listens to
    /// it so its outline is removed as well.
    /// </summary>
    public event UnityAction OnAreaDestroy;
    public event UnityAction<int, int> OnImageClick;
    public event UnityAction<string, string, string> OnGameCLick;

    /// <summary>
    /// Overlay alpha when idle and under the pointer; the RGB stays zero from Init, so hovering
    /// shows a faint dark tint.
    /// </summary>
    readonly float defaultAlpha = 0f;
    readonly float overAlpha = 0.2f;

    const string sortingLayer = "layer5";
    const string texturePath = "Draw/rect";

    private PageAreaDefinition areaDefinition;
    private AreaTypePanel infoPanel;

    private int pageNumber;
    private int indexOnPage;

    /// <summary>
    /// The -1 defaults mark an area created while drawing rather than loaded for a page. The index
    /// is stored one-based, so 0 becomes 1 and the default -1 becomes 0.
    /// </summary>
    public void Init(PageAreaDefinition areaDefinition, int pageNumber = -1, int indexOnPage = -1)
    {
        this.pageNumber = pageNumber;
        this.areaDefinition = areaDefinition;
        this.indexOnPage = indexOnPage + 1;

        // An AreaTypePanel must exist in the scene, because it is dereferenced further down.
        infoPanel = FindObjectOfType<AreaTypePanel>();

        areaCollider = this.gameObject.AddComponent<BoxCollider2D>();
        areaCollider.size = areaDefinition.area.size;
        transform.position = areaDefinition.area.position;
        var texture = Resources.Load<Texture2D>(texturePath);
        // The sprite rect is measured in texture pixels, 100 per world unit, so a 2.5 x 1 area
        // cuts a 250 x 100 region. With the default 100 pixels per unit the sprite matches the
        // collider size.
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, areaDefinition.area.width * 100, areaDefinition.area.height * 100), new Vector2(.5f, .5f));
        areaRenderer = this.gameObject.AddComponent<SpriteRenderer>();
        areaRenderer.sprite = sprite;
        areaRenderer.sortingLayerName = sortingLayer;
        // Starts fully transparent; RenderOverlay later changes only the alpha.
        areaRenderer.color = Vector4.zero;

        // Each area overwrites this reference, so the panel always points at the most recently
        // initialised area.
        infoPanel._areaHandler = this;

        MouseEventSystem mouseEvents = this.gameObject.AddComponent<MouseEventSystem>();
        mouseEvents.MouseEvent += HandleArea;
    }

    private void HandleArea(GameObject target, MouseEventType type)
    {
        if (Navigator.getInstance().isLoading || PageController.Instance.blockMouseEvents) return;
        // In drawing mode the area just registered with the panel does not react, so the rect
        // being edited does not highlight or fire.
        if (DrawManager.isEnabled && infoPanel._areaHandler == this) return;

        if (type == MouseEventType.ENTER || type == MouseEventType.OVER)
        {
                RenderOverlay(overAlpha);
        }

        if (type == MouseEventType.EXIT)
        {
                RenderOverlay(defaultAlpha);
        }

        switch (type)
        {
            case MouseEventType.MOUSE_CLICK:
                // Page -1 means the area came from drawing, and clicking it removes it.
                if (pageNumber == -1)
                {
                    OnAreaDestroy?.Invoke();
                    Destroy(this.gameObject);
                    return;
                }

                // Right-side areas belong to the following page: pageNumber 4 with side RIGHT
                // gives 5.
                int correctPage = areaDefinition.side == PageSide.LEFT ? pageNumber : pageNumber + 1;

                // The game ID is a fixed prefix, the page, "Game" and the one-based index, so page
                // 5 with stored index 2 gives the prefix followed by 5Game2.
                if (areaDefinition.type == PageAreaType.GAME)
                    OnGameCLick?.Invoke("Fisa"+ correctPage + "Game" + indexOnPage, areaDefinition.leftImage, areaDefinition.rightImage);
                else
                    OnImageClick?.Invoke(correctPage, indexOnPage);

                // Clears the hover tint, since no EXIT may follow once the click changes the view.
                RenderOverlay(defaultAlpha);
                break;
        }
    }

    private void RenderOverlay(float alpha)
    {
        var color = areaRenderer.color;
        color.a = alpha;
        areaRenderer.color = color;
    }
}
