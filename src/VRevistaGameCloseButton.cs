/*
 * Makes its GameObject a close button that loads a fixed scene on click, unless a load is already
 * running.
 */
using UnityEngine;
using EduUtils.Events;
using EduUtils.Interface.Navigation;

public class VRevistaGameCloseButton : MonoBehaviour
{
    public void Start()
    {
        this.gameObject.AddComponent<MouseEventSystem>().MouseEvent += DoCloseGame;
    }

    private void DoCloseGame(GameObject target, MouseEventType type)
    {
        switch (type)
        {
            case MouseEventType.MOUSE_CLICK:
                // The early return stops repeated clicks from starting a second load.
                if (Navigator.getInstance().isLoading) return;
                Navigator.getInstance().LoadLevel("VirtualRevista");
                break;
            default:
                break;
        }
    }
}
