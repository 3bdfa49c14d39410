/*
 * Defines the serialised area data and a drag-to-draw rectangle tool. PageAreaDefinition holds one
 * rect plus its type, side and two image names. PageAreaJsonHelper wraps an array of them, because
 * JsonUtility needs an object at the root. DrawRectController follows the left mouse button: press
 * sets four line points at the cursor, drag stretches them into a rectangle, and release snaps it
 * to one half of the page. It then builds a definition and an AreaHandler, raises DrawComplete and
 * stops drawing. Rects that are too small or off range raise OnRectDestroy and destroy themselves.
 */
using UnityEngine;
using System;
using UnityEngine.Events;
using EduUtils.Common;

[Serializable]
public class PageAreaDefinition
{
    public Rect area;
    public PageAreaType type;
    public PageSide side;
    public string leftImage = "";
    public string rightImage = "";

    /// <summary>
    /// Type defaults to GAME; DrawManager fills in side and images later.
    /// </summary>
    public PageAreaDefinition(Rect area, PageAreaType type = PageAreaType.GAME)
    {
        this.area = area;
        this.type = type;
    }

    public override string ToString()
    {
        return area.ToString();
    }
}

[Serializable]
public class PageAreaJsonHelper
{
    public PageAreaDefinition[] areaDefinitions;
}


public class DrawRectController : MonoBehaviour
{
    /// <summary>
    /// Stays true until a rect is committed; DrawManager checks it so it does not spawn a second
    /// drawer.
    /// </summary>
    public bool canDraw = true;

    LineRenderer _lineRenderer;
    Vector2 _initialMousePosition;
    Vector2 _currentMousePosition;
    public PageAreaDefinition pageArea;
    public Rect drawRect;
    public PageAreaType PageAreaType;
    public PageSide PageSide;
    public string[] _images;

    /// <summary>
    /// World-space bounds; the two page halves meet at x = 0.
    /// </summary>
    const float X_MIN = -7.2f;
    const float X_MAX = 7.2f;

    const float Y_MIN = -4.5f;
    const float Y_MAX = 4.5f;
    const float MIN_WIDTH = 1f;
    const float MIN_HEIGHT = 1f;

    int _side;

    AreaHandler area;

    public event UnityAction DrawComplete;

    public event UnityAction<DrawRectController, AreaHandler> OnRectDestroy;
    public void Start()
    {
        _lineRenderer = GetComponent<LineRenderer>();
        _lineRenderer.positionCount = 0;
    }

    public void Update()
    {
        if (!canDraw)
            return;

        if (Input.GetMouseButtonDown(0))
        {
            // All four corners start at the press point, so a click without a drag has zero size
            // and fails the minimum size check on release.
            _lineRenderer.positionCount = 4;
            _initialMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            _lineRenderer.SetPosition(0, new Vector2(_initialMousePosition.x, _initialMousePosition.y));
            _lineRenderer.SetPosition(1, new Vector2(_initialMousePosition.x, _initialMousePosition.y));
            _lineRenderer.SetPosition(2, new Vector2(_initialMousePosition.x, _initialMousePosition.y));
            _lineRenderer.SetPosition(3, new Vector2(_initialMousePosition.x, _initialMousePosition.y));
        }

        if (Input.GetMouseButton(0))
        {

            _currentMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            _lineRenderer.SetPosition(0, new Vector2(_initialMousePosition.x, _initialMousePosition.y));
            // Corner order is start, (start.x, cur.y), cur, (cur.x, start.y), and GetRect depends
            // on it.
            _lineRenderer.SetPosition(1, new Vector2(_initialMousePosition.x, _currentMousePosition.y));
            _lineRenderer.SetPosition(2, new Vector2(_currentMousePosition.x, _currentMousePosition.y));
            _lineRenderer.SetPosition(3, new Vector2(_currentMousePosition.x, _initialMousePosition.y));
        }

        if (Input.GetMouseButtonUp(0))
        {
            Snapping();
        }
    }

    private void Snapping()
    {
        // The side comes from the sign of the release point's x: negative is left (0), otherwise
        // right (1).
        _side = EDUCam.Instance.attachedCamera.ScreenToWorldPoint(Input.mousePosition).x < 0 ? 0 : 1;

        // This measures the unsnapped drag. A rect narrower or shorter than 1 unit, or centred
        // outside ±7.2, is dropped, and no area exists yet at this point.
        if(GetRect().position.x < X_MIN || GetRect().position.x > X_MAX || GetRect().width < MIN_WIDTH || GetRect().height < MIN_HEIGHT)
        {
            OnRectDestroy?.Invoke(this, area);
            Destroy(gameObject);
            return;
        }

        if(_currentMousePosition.x < X_MIN)
        {
            _currentMousePosition.x = X_MIN;
        }
        else if(_initialMousePosition.x > X_MAX)
        {
            _initialMousePosition.x = X_MAX;
        }

        if(_initialMousePosition.y < Y_MIN)
        {
            _initialMousePosition.y = Y_MIN;
        }
        else if(_initialMousePosition.y > Y_MAX)
        {
            _initialMousePosition.y = Y_MAX;
        }

        // Vertical extents are held within ±4.5, so a drag ending at y = 6 is drawn at 4.5.
        if(_currentMousePosition.y < Y_MIN)
        {
            _currentMousePosition.y = Y_MIN;
        }
        else if(_currentMousePosition.y >= Y_MAX)
        {
            _currentMousePosition.y = Y_MAX;
        }

        // The snapped rect always spans a whole half in x and keeps only the dragged y range. A
        // right-side drag from y 1 to 3 becomes x 0..7.2, y 1..3, which is centre (3.6, 2), width
        // 7.2 and height 2.
        if(_side == 0)
        {
            _lineRenderer.SetPosition(0, new Vector2(X_MIN, _initialMousePosition.y));
            _lineRenderer.SetPosition(1, new Vector2(X_MIN, _currentMousePosition.y));
            _lineRenderer.SetPosition(2, new Vector2(0, _currentMousePosition.y));
            _lineRenderer.SetPosition(3, new Vector2(0, _initialMousePosition.y));

            PageSide = PageSide.LEFT;
        }
        else
        {
            _lineRenderer.SetPosition(0, new Vector2(0, _initialMousePosition.y));
            _lineRenderer.SetPosition(1, new Vector2(0, _currentMousePosition.y));
            _lineRenderer.SetPosition(2, new Vector2(X_MAX, _currentMousePosition.y));
            _lineRenderer.SetPosition(3, new Vector2(X_MAX, _initialMousePosition.y));

            PageSide = PageSide.RIGHT;
        }
                
        SaveCoordonatesIntoJson();
    }

    public void SaveCoordonatesIntoJson()
    {
        // drawRect is set before DrawComplete fires, because DrawManager's handler reads its
        // position. The area is created only after the event.
        drawRect = GetRect();
        pageArea = new PageAreaDefinition(drawRect);
        DrawComplete?.Invoke();
        canDraw = false;

        CreateAreaDefinition();
    }

    void CreateAreaDefinition()
    {
        GameObject areaGO = new GameObject("AreaHandler");
        area = areaGO.AddComponent<AreaHandler>();
        // Init without a page number makes this a drawing-mode area that removes itself when
        // clicked.
        area.Init(pageArea);

        area.OnAreaDestroy += Area_OnAreaDestroy;
    }

    private void Area_OnAreaDestroy()
    {
        OnRectDestroy?.Invoke(this, area);
    }

    /// <summary>
    /// Width comes from corners 0 and 3 and height from corners 0 and 2. Rect.x and Rect.y hold the
    /// line bounds' centre, not a corner, and AreaHandler uses them as its position.
    /// </summary>
    Rect GetRect()
    {
        float width = Mathf.Abs(_lineRenderer.GetPosition(3).x - _lineRenderer.GetPosition(0).x);
        float height = Mathf.Abs(_lineRenderer.GetPosition(2).y - _lineRenderer.GetPosition(0).y);
        return new Rect(_lineRenderer.bounds.center.x, _lineRenderer.bounds.center.y, width, height);
    }
}
