using UnityEngine;

/// <summary>
/// Sits on a panel's Root and shows or hides the panel's visuals.
/// </summary>
public class UIController : MonoBehaviour
{
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
