/*
 * Loads the game scene on any key, then disables itself so it loads only once.
 */
using UnityEngine;

public class TitleController : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
        if (Input.anyKeyDown)
        {
            LoadScreen.LoadScene("Scenes/Game");
            enabled = false;
        }
    }
}
