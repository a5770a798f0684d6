/*
 * Decides whether a pointer press hits this object's children, using UI.IsMouseOverButton on their
 * renderers. IsGettingTouch is polled each frame: a new press sets selected when it lands on a
 * target, and a held or released press keeps selected only while the pointer stays over it.
 * IsClicked reads the same selected flag, so it only confirms after IsGettingTouch has selected
 * the object. Both return false and clear the selection while MapManager is auto-dragging or
 * dragging.
 */
using UnityEngine;

public class ClickableAnimation : MonoBehaviour
{
    public bool selected = false;

    /// <summary>
    /// A negative value tests every child; otherwise only the child at this index is tested, and an
    /// index at or past childCount never matches.
    /// </summary>
    public int m_clickableLayer = -1;

    /// <summary>
    /// Used only on the single-child path; the all-children path uses margin 0 on the first press
    /// and 20 afterwards.
    /// </summary>
    public int m_margin = 80;

    public bool IsGettingTouch()
    {

        if (MapManager.Instance.m_autoDragging) { return false; }

        //Check for touch
        if (Input.GetMouseButtonDown(0))
        {
            if (m_clickableLayer < 0)
            {
                for (int i = 0; i < transform.childCount; i++)
                {
                    if (UI.IsMouseOverButton(transform.GetChild(i).renderer, 0, 1))
                    {
                        selected = true;
                        return true;
                    }
                }
            }
            else
            {
                // The bounds check makes an out-of-range index fail quietly, so no press ever
                // selects.
                if (m_clickableLayer < transform.childCount && UI.IsMouseOverButton(transform.GetChild(m_clickableLayer).renderer, m_margin, 1))
                {
                    selected = true;
                    return true;
                }
            }


        }

        // A held press, up to its release frame, stays selected while the pointer remains over the
        // target, with a fixed 20 margin when all children are tested.
        if (selected && (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)))
        {
            bool isOver = false;

            if (m_clickableLayer < 0)
            {
                for (int i = 0; i < transform.childCount; i++)
                {
                    if (UI.IsMouseOverButton(transform.GetChild(i).renderer, 20, 1))
                    {
                        isOver = true;
                    }
                }
            }
            else
            {
                if (m_clickableLayer < transform.childCount && UI.IsMouseOverButton(transform.GetChild(m_clickableLayer).renderer, m_margin, 1))
                {
                    isOver = true;
                }
            }


            // Leaving the target mid-press clears selected, so moving back over it later does not
            // restore it without a new press.
            selected = isOver;
            return isOver;
        }

        // Frames with no new hit and no held selection reset the flag.
        selected = false;
        return false;
    }

    /// <summary>
    /// Reads no mouse button. It relies on selected from IsGettingTouch, then re-tests the hover
    /// with the same margins as the held-press path.
    /// </summary>
    public bool IsClicked()
    {
        if (selected && !MapManager.Instance.m_dragging)
        {
            bool isOver = false;

            if (m_clickableLayer < 0)
            {
                for (int i = 0; i < transform.childCount; i++)
                {
                    if (UI.IsMouseOverButton(transform.GetChild(i).renderer, 20, 1))
                    {
                        isOver = true;
                    }
                }
            }
            else
            {
                if (m_clickableLayer < transform.childCount && UI.IsMouseOverButton(transform.GetChild(m_clickableLayer).renderer, m_margin, 1))
                {
                    isOver = true;
                }
            }

            selected = isOver;
            return isOver;
        }

        selected = false;
        return false;
    }
}
