/*
 * Lazily created singleton that turns a page's JSON resource into AreaHandler objects. It also
 * holds the blockMouseEvents flag, which AreaHandler checks before reacting to input.
 * LoadPageMetadata loads the resource, destroys any existing areas, parses the definitions and
 * initialises one handler per entry with the page number and its index.
 */
using UnityEngine;
using EduUtils.Common;

public class PageController : MonoBehaviour
{
    
    private static PageController instance;

    /// <summary>
    /// The first access creates a new object to hold the controller; later accesses return it until
    /// it is destroyed, when Unity's null check makes it be rebuilt.
    /// </summary>
    public static PageController Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject jsonLoaderObj = new GameObject("PAGE_JSON_LOADER");
                instance = jsonLoaderObj.AddComponent<PageController>();
            }

            return instance;
        }
    }

    //json data to be loaded

    [ReadOnly]
    public TextAsset _jsonFile;

    [ReadOnly]
    public AreaHandler[] _areaHandlers;

    public bool blockMouseEvents = false;

    public void Clear()
    {
    }

    public bool LoadPageMetadata(int pageNumber)
    {
            string path = string.Format("GameJSONData/Page{0}", pageNumber);
            // When the resource is missing, the error is logged, false is returned and the
            // existing areas stay.
            _jsonFile = Resources.Load<TextAsset>(path);
            if (_jsonFile != null)
            {
                AreaHandler[] clearUp = GameObject.FindObjectsOfType<AreaHandler>();
                if (clearUp.Length > 0)
                {
                    foreach (var areaToClear in clearUp)
                    {
                        // Destroy takes effect at the end of the frame, so old and new areas
                        // briefly exist together.
                        GameObject.Destroy(areaToClear.gameObject);
                    }
                }

                var pageDefs = JsonUtility.FromJson<PageAreaJsonHelper>(_jsonFile.text);
                _areaHandlers = new AreaHandler[pageDefs.areaDefinitions.Length];

                Debug.Log(_areaHandlers.Length);

                for (int i = 0; i < pageDefs.areaDefinitions.Length; i++)
                {
                    var def = pageDefs.areaDefinitions[i];
                    GameObject area = new GameObject("AreaHandler");
                    AreaHandler handler = area.AddComponent<AreaHandler>();

                    // Passes the zero-based index; AreaHandler stores it as i + 1.
                    handler.Init(def, pageNumber, i);
                    _areaHandlers[i] = handler;
                }

                return true;
            }
            else
            {
                Debug.LogError("jsonFile not found!");
                return false;
            }
    }
}
