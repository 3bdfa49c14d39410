/*
 * Makes _book a button that loads the VirtualRevista level through Navigator, ignoring clicks
 * while a level is already loading.
 */
using EduUtils.Events;
using EduUtils.Interface.Navigation;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FiseInterface : MonoBehaviour
{
    public GameObject _book;

    public void Start()
    {
        _book.GetOrAddComponent<MouseEventSystem>().MouseEvent += InterfaceBookClick;
    }

    private void InterfaceBookClick(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK)
        {
            if (Navigator.getInstance().isLoading)
                return;
            
            Navigator.getInstance().LoadLevel("VirtualRevista");
        }
    }
}
