/*
 * Editor panel for the rect being drawn. DrawManager shows it for a DrawRectController, reads the
 * chosen type and two image names from its toggles and fields, and hears through OnDrawRectRemove
 * when the remove button is pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using EduUtils.Interface.Navigation;
using EduUtils.Events;
using UnityEngine.Events;

public class AreaTypePanel : MonoBehaviour
{
    public GameObject _root;
    public Button _removeButton;
    public Toggle _gameToggle;
    public Toggle _imageToggle;
    public InputField[] _imageFields;
    public PageAreaType pageAreaType;
    
    DrawRectController _drawRect;
    /// <summary>
    /// Set by every AreaHandler.Init and cleared by DrawManager after a save. It is passed along on
    /// removal so the matching area is destroyed too.
    /// </summary>
    public AreaHandler _areaHandler;

    public event UnityAction<DrawRectController, AreaHandler> OnDrawRectRemove;

    // Use this for initialization
    public void Start()
    {
        _removeButton.onClick.AddListener(RemoveRect);
    }

    private void RemoveRect()
    {
        // Does nothing until Show has supplied a rect.
        if (_drawRect != null)
        {
            OnDrawRectRemove?.Invoke(_drawRect, _areaHandler);
            Hide();
        }
    }

    public PageAreaType GetAreaType()
    {
        // Reads the game toggle only: off means IMAGE, whatever the image toggle shows. The result
        // is also cached in pageAreaType.
        pageAreaType = _gameToggle.isOn ? PageAreaType.GAME : PageAreaType.IMAGE;
        return pageAreaType;
    }

    /// <summary>
    /// Needs at least two fields: index 0 is the left image and index 1 the right.
    /// </summary>
    public string[] GetImages() => new string[] { _imageFields[0].text, _imageFields[1].text };


    public void Show(DrawRectController rect)
    {
        _drawRect = rect;
        _root.SetActive(true);
    }

    public void Hide()
    {
        _root.SetActive(false);
    }
}
