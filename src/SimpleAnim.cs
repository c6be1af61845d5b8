/*
 * Cycles a SpriteRenderer through a sprite list at a fixed rate, deriving the frame from
 * accumulated time each Update.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SimpleAnim : MonoBehaviour
{
    public List<Sprite> sprites;
    public bool play = true;
    public float fps = 12;
    float currentTime;
    SpriteRenderer renderer;

    SpriteRenderer Renderer
    {
        get
        {
            if (renderer == null)
            {
                renderer = GetComponent<SpriteRenderer>();
            }
            return renderer;
        }
    }

    private void Update()
    {
        currentTime += Time.deltaTime;
        int count = sprites.Count;

        // At fps 12 a frame lasts 1/12 s, so currentTime 0.25 gives index 3; past the end the
        // index wraps and one whole cycle is subtracted.
        int index = (int)Mathf.Floor(currentTime / (1 / fps));
        if (index >= count)
        {
            index %= count;
            currentTime -= (1 / fps) * count;
        }

        Renderer.sprite = sprites[index];
    }

}
