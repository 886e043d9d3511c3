/*
 * Scrolls the attached ScrollRect to its top 0.4 s after each enable; a vertical normalized
 * position of 1 is the top.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectStart : MonoBehaviour
{
    void OnEnable()
    {
        Invoke("ScrollToTop", 0.4f);
    }

    private void ScrollToTop()
    {
        GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
    }
}
