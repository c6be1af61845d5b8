/*
 * Wanders randomly: every 80 Update calls it picks one of four directions, plays the matching walk
 * animation and moves one unit per second that way.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class TestAnimSprite : MonoBehaviour
{
    Animator anim;
    int framesLeft;
    int direction;


    void Start()
    {
        anim = GetComponent<Animator>();
    }

    void Update()
    {
        if (framesLeft == 0)
        {
            framesLeft = 80;
            direction = UnityEngine.Random.Range(0, 4);
            anim.Play("walk_" + direction);
        }

        Vector3 offset;

        // Directions 0 to 3 mean up, right, down and left; framesLeft starts at 0, so the first
        // Update picks one.
        if (direction == 0)
        {
            offset = new Vector3(0, 1);
        }
        else if (direction == 1)
        {
            offset = new Vector3(1, 0);
        }
        else if (direction == 2)
        {
            offset = new Vector3(0, -1);
        }
        else
        {
            offset = new Vector3(-1, 0);
        }

        transform.localPosition += offset * Time.deltaTime;

        framesLeft--;
    }
}
