/*
 * Reports a press as a gameplay tap in world coordinates. It returns false with a zero position
 * while the base is dead, the game is paused, a UI object is selected, or the pointer is over UI.
 */
using UnityEngine;

public class PlayerInput : MonoBehaviour
{
    [ExposeMethodInEditor]
    public void Init()
    {
    }

    public bool IsTouch(out Vector2 worldPos)
    {
        if (Game.playerBase.isDead)
        {
            worldPos = Vector2.zero;
            return false;
        }

        if (!Input.GetMouseButtonDown(0))
        {
            worldPos = Vector2.zero;
            return false;
        }

        if (Game.eventSystem.currentSelectedGameObject != null)
        {
            worldPos = Vector2.zero;
            return false;
        }

        if (Game.pause)
        {
            worldPos = Vector2.zero;
            return false;
        }

        if (Game.eventSystem.IsPointerOverGameObject())
        {
            worldPos = Vector2.zero;
            return false;
        }

        // Checks pointer IDs 0 to 4, so touches over UI are rejected as well as the mouse pointer.
        for (var i = 0; i < 5; ++i)
        {
            if (Game.eventSystem.IsPointerOverGameObject(i))
            {
                worldPos = Vector2.zero;
                return false;
            }
        }

        worldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        return true;
    }
}
