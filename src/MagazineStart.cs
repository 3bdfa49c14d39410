using UnityEngine;
using EduUtils.Interface.Navigation;
using EduUtils.Interface.VirtualRevista;

/// <summary>
/// Start of the magazine scene: builds the areas of each page turned to, opens a game area's Intro,
/// turns to the page a contents button names, and reopens the page last seen.
/// </summary>
public class MagazineStart : MonoBehaviour
{
    public VirtualRevista _vRevista;
    public ContentDefinition[] _contents;

    public void Start()
    {
        _vRevista.PageChanged += OnPageChanged;

        foreach (var content in _contents)
        {
            content.Init();
            content.OnItemClickDelegate += _vRevista.GoToPage;
        }

        // -1 means no page was opened yet, so the magazine stays where it starts.
        if (LoadHelper.pageNumber != -1)
            _vRevista.GoToPage(LoadHelper.pageNumber);
    }

    private void OnPageChanged(int pageNumber)
    {
        LoadHelper.pageNumber = pageNumber;

        // A page without a data file keeps the areas already shown, with their listeners.
        if (PageController.Instance.LoadPageMetadata(pageNumber))
        {
            foreach (var area in PageController.Instance._areaHandlers)
            {
                area.OnGameCLick += OnGameClick;
            }
        }
    }

    private void OnGameClick(string gameName, string leftImage, string rightImage)
    {
        LoadHelper.selectedGameName = gameName;
        LoadHelper._leftImage = leftImage;
        LoadHelper._rightImage = rightImage;

        Navigator.getInstance().LoadLevel("Intro");
    }
}
