using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Gives its Graphic the menu's current flashing colour every frame while enabled.
/// </summary>
[RequireComponent(typeof(Graphic))]
public class ColorFlash : MonoBehaviour
{
    private Graphic mGraphic;

    void Awake()
    {
        mGraphic = GetComponent<Graphic>();
    }

    void Update()
    {
        mGraphic.color = MenuManager.currentFlashColor;
    }
}
