using UnityEngine;
using UnityEngine.UI;

public class ScrollRectStart : MonoBehaviour
{
    void OnEnable()
    {
        Invoke("Func", 0.4f);
    }

    private void Func()
    {
        GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
    }
}
