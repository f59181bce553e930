/*
 * Moves UI focus with Tab along each Selectable's down-navigation link, or along up-links while
 * Shift is held. At the end of the chain, focus wraps to the opposite end.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TabBehaviour : MonoBehaviour
{
    EventSystem system;
    void Start()
    {
        system = EventSystem.current;
    }

    void Update()
    {
        // Acts only when something is focused and Tab was pressed this frame; focused objects that
        // are not Selectables are ignored.
        if (system.currentSelectedGameObject != null && Input.GetKeyDown(KeyCode.Tab))
        {
            Selectable current = system.currentSelectedGameObject.GetComponent<Selectable>();

            if (current == null)
                return;

            bool goingUp = Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift);
            Selectable next = goingUp? current.FindSelectableOnUp() : current.FindSelectableOnDown();
            // With no neighbour in that direction, the loop walks the other way to the far end;
            // for example, Tab on the last field of A–B–C moves up to A.
            if (next == null)
            {
                next = current;
                Selectable tempPrev;
                if (goingUp)
                {
                    while ((tempPrev = next.FindSelectableOnDown()) != null)
                    {
                        next = tempPrev;
                    }
                }
                else
                {
                    while ((tempPrev = next.FindSelectableOnUp()) != null)
                    {
                        next = tempPrev;
                    }
                }
            }

            // Input fields also get a synthetic pointer click, so they become active for typing
            // and not just highlighted.
            InputField inputfield = next.GetComponent<InputField>();
            if (inputfield != null)
                inputfield.OnPointerClick(new PointerEventData(system));

            system.SetSelectedGameObject(next.gameObject);
        }
    }
}
