/*
 * Turns a text label into a launcher for the scene it names. Clicking stores the name as the
 * selected game and loads that scene, and the label of the current selection is tinted red.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadTestingScene : MonoBehaviour
{
    private string sceneName = "";

    void Start()
    {
        sceneName = gameObject.GetComponent<TextMesh>().text;
        if (sceneName == LoadHelper.selectedGameName)
        {
            transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().color = Color.red;
        }
    }

    void OnMouseDown()
    {
        LoadHelper.selectedGameName = sceneName;
        SceneManager.LoadScene(sceneName);
    }
}
