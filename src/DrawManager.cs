/*
 * Editor-mode controller for drawing clickable areas page by page and writing them out as JSON.
 * The M key stores the panel's type and images on the current rect and spawns a new
 * DrawRectController. Each finished rect opens the panel, prefilled from the page's existing JSON
 * when there is one. Saving, from the button or on every page change, writes all rects in _rects
 * to a uniquely named file. CleanFiles then moves that file onto the page's name, clears every
 * area and rect and advances _pageNumber. The static isEnabled flag tells AreaHandler that drawing
 * mode is on.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.IO;

public class DrawManager : MonoBehaviour
{
    /// <summary>
    /// Set true in Start and not cleared in this class.
    /// </summary>
    public static bool isEnabled;

    public Button _saveButton;
    public AreaTypePanel _areaTypePanel;
    public DrawRectController _rectPreafab;
    

    public KeyCode _newInstanceKey = KeyCode.M;
    public KeyCode _resetKey = KeyCode.R;

    [SerializeField]
    int _pageNumber = 1;

    [SerializeField]
    DrawRectController _lastRectDrawInstance;

    [SerializeField]
    List<DrawRectController> _rects = new List<DrawRectController>();

    /// <summary>
    /// Paths written in the current save cycle; CleanFiles keeps only the last one, as the page
    /// file.
    /// </summary>
    [SerializeField]
    List<string> _fileIDs = new List<string>();

    public EduUtils.Interface.VirtualRevista.VirtualRevista _vRevista;

    public void Start()
    {
        isEnabled = true;
        _saveButton.onClick.AddListener(SaveToJSONFile);
        _areaTypePanel.OnDrawRectRemove += OnDrawRectRemove;
        _vRevista.PageChanged += _vRevista_PageChanged;
    }

    /// <summary>
    /// Saves under the old page number first. The increment CleanFiles applies is then overwritten
    /// by pageIndex before the new page's data loads.
    /// </summary>
    private void _vRevista_PageChanged(int pageIndex)
    {
        SaveToJSONFile();
        _pageNumber = pageIndex;
        LoadSavedData();
    }

    private void LoadSavedData()
    {
        // Resources paths carry no extension. A missing file leaves jsonDefs null, so no prefill
        // happens.
        string path = $"GameJSONData/Page{_pageNumber}";
        TextAsset jsonFile = Resources.Load<TextAsset>(path);
        jsonDefs = null;

        if(jsonFile != null)
        {
            jsonDefs = JsonUtility.FromJson<PageAreaJsonHelper>(jsonFile.text);
        }
    }

    private PageAreaJsonHelper jsonDefs = null;

    public void Update()
    {

        // The panel is shared, so its values are copied onto the previous rect before a new one
        // replaces it.
        if (Input.GetKeyDown(_newInstanceKey))
        {
            if (_lastRectDrawInstance != null)
            {
                _lastRectDrawInstance.PageAreaType = _areaTypePanel.GetAreaType();
                _lastRectDrawInstance._images = _areaTypePanel.GetImages();
            }
            CreateRectInstance();   
        }

        // Reset drops the tracking lists and destroys every area and rect in the scene; files on
        // disk are untouched.
        if(Input.GetKeyDown(_resetKey))
        {
            _fileIDs = new List<string>();
            _rects = new List<DrawRectController>();
            CleanAreasAndRects();
        }
    }

    private void CreateRectInstance()
    {
        // No new rect is made while the current one is still waiting to be drawn.
        if (_lastRectDrawInstance != null && _lastRectDrawInstance.canDraw)
            return;

        _lastRectDrawInstance = Instantiate(_rectPreafab);
        _rects.Add(_lastRectDrawInstance);

        _lastRectDrawInstance.DrawComplete += RectDrawComplete;
        // Rects that are discarded or whose area is clicked come back through OnDrawRectRemove,
        // which also drops them from _rects.
        _lastRectDrawInstance.OnRectDestroy += OnDrawRectRemove;
    }

    private void CleanFiles()
    {
        // Deletes every path except the last one in the list.
        for (int i = 0; i < _fileIDs.Count -1 ; i++)
        {
            File.Delete(_fileIDs[i]);
        }

        // Any existing page file is replaced by the file just written.
        if(File.Exists($"Assets/fise-interactive-games-common/Resources/GameJSONData/Page{_pageNumber}.json"))
        {
            File.Delete($"Assets/fise-interactive-games-common/Resources/GameJSONData/Page{_pageNumber}.json");
        }

        File.Move(_fileIDs[_fileIDs.Count - 1], $"Assets/fise-interactive-games-common/Resources/GameJSONData/Page{_pageNumber}.json");

        _fileIDs = new List<string>();
        _rects = new List<DrawRectController>();
        CleanAreasAndRects();
        // Moves on so the next save targets the following page.
        _pageNumber += 1;
    }

    private void CleanAreasAndRects()
    {
        var areas = GameObject.FindObjectsOfType<AreaHandler>();
        var rects = GameObject.FindObjectsOfType<DrawRectController>();

        foreach (var area in areas)
        {
            GameObject.Destroy(area.gameObject);
        }

        foreach (var rect in rects)
        {
            GameObject.Destroy(rect.gameObject);
        }

        _areaTypePanel.Hide();
    }

    private void SaveToJSONFile()
    {
        
        // With no rects nothing is written, and neither the page file nor _pageNumber changes.
        if (_rects.Count > 0)
        {
            // Only the last rect takes the panel's current values; earlier rects got theirs when M
            // was pressed.
            if (_lastRectDrawInstance != null)
            {
                _lastRectDrawInstance.PageAreaType = _areaTypePanel.GetAreaType();
            }

            if (_lastRectDrawInstance != null)
            {
                _lastRectDrawInstance._images = _areaTypePanel.GetImages();
            }

            var defs = new PageAreaDefinition[_rects.Count];
            for (int i = 0; i < defs.Length; i++)
            {
                // PageAreaDefinition is a class, so this shares the rect's object, and the fields
                // set below are written into it.
                defs[i] = _rects[i].pageArea;
                defs[i].type = _rects[i].PageAreaType;
                defs[i].side = _rects[i].PageSide;
                // By this point every rect must hold two image names.
                defs[i].leftImage = _rects[i]._images[0];
                defs[i].rightImage = _rects[i]._images[1];
            }

            var pageAreaJsonHelper = new PageAreaJsonHelper();
            pageAreaJsonHelper.areaDefinitions = defs;

            string fileString = JsonUtility.ToJson(pageAreaJsonHelper, true);

            // The GUID suffix gives each write a fresh name before the move.
            string id = Guid.NewGuid().ToString();

            File.WriteAllText($"Assets/fise-interactive-games-common/Resources/GameJSONData/Page{_pageNumber}{id}.json", fileString);
            _fileIDs.Add($"Assets/fise-interactive-games-common/Resources/GameJSONData/Page{_pageNumber}{id}.json");
            
            CleanFiles();
            _areaTypePanel.Hide();
            _areaTypePanel._areaHandler = null;
        }
    }

    private void RectDrawComplete()
    {
        _areaTypePanel.Show(_lastRectDrawInstance);

        // Prefill goes by position: the third rect drawn (Count 3) reads stored entry 2, and only
        // when the file holds at least three entries.
        if (jsonDefs != null && jsonDefs.areaDefinitions.Length >= _rects.Count)
        {
            _areaTypePanel.pageAreaType = jsonDefs.areaDefinitions[(_rects.Count - 1)].type;
            _areaTypePanel._imageFields[0].text = jsonDefs.areaDefinitions[(_rects.Count - 1)].leftImage;
            _areaTypePanel._imageFields[1].text = jsonDefs.areaDefinitions[(_rects.Count - 1)].rightImage;

            // Both toggles are cleared first so only the stored type's toggle ends up on.
            _areaTypePanel._gameToggle.isOn = false;
            _areaTypePanel._imageToggle.isOn = false;

            if (_areaTypePanel.pageAreaType == PageAreaType.GAME)
            {
                _areaTypePanel._gameToggle.isOn = true;
            }
            else
            {
                _areaTypePanel._imageToggle.isOn = true;
            }
        }

        // Places the panel at the rect's centre in world space.
        _areaTypePanel._root.transform.position = _lastRectDrawInstance.drawRect.position;
    }

    /// <summary>
    /// Called by the panel's remove button and by rect destroy events. The area is null when a rect
    /// is discarded before its area exists.
    /// </summary>
    private void OnDrawRectRemove(DrawRectController rect, AreaHandler area)
    {
        _rects.Remove(rect);
        GameObject.Destroy(rect.gameObject);
        if(area != null)
        {
            GameObject.Destroy(area.gameObject);
        }
    }
}
