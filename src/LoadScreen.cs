/*
 * Shows a fading overlay while a scene loads. LoadScene spawns the overlay and gives it the path.
 * Start then runs a coroutine that fades in, loads asynchronously, waits while WaitForExternal is
 * true, fades out and destroys the overlay.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using TMPro;

public class LoadScreen : MonoBehaviour
{
    private string scene;
    /// <summary>
    /// Other code sets this true to hold the overlay up after loading, and false to release it.
    /// </summary>
    public static bool WaitForExternal { get; set; }

    public static void LoadScene(string path)
    {
        var prefab = Resources.Load<GameObject>("Loading UI");
        var go = Instantiate(prefab);
        go.GetComponent<LoadScreen>().scene = path;
        DontDestroyOnLoad(go);
    }

    private void Start()
    {
        DontDestroyOnLoad(gameObject);
        StartCoroutine(LoadSceneInternal(scene));
    }


    private IEnumerator LoadSceneInternal(string path)
    {
        CanvasGroup canvasGroup = GetComponent<CanvasGroup>();

        canvasGroup.alpha = 0;
        while (canvasGroup.alpha < 1)
        {
            // At two units per unscaled second the fade takes half a second, even with
            // Time.timeScale at 0.
            canvasGroup.alpha = Mathf.Min(1, canvasGroup.alpha + Time.unscaledDeltaTime * 2);
            yield return null;
        }

        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(path);
        while (!asyncLoad.isDone)
        {
            yield return null;
        }

        while (WaitForExternal)
        {
            yield return null;
        }

        while (canvasGroup.alpha > 0)
        {
            canvasGroup.alpha = Mathf.Max(0, canvasGroup.alpha - Time.unscaledDeltaTime * 2);
            yield return null;
        }

        Destroy(gameObject);
    }

}
