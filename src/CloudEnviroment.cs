/*
 * Runs one cloud: Start reads the type and stormy flags once to pick its sprite, velocity and draw
 * order. Update then measures the distance to the player at /Scene/Oblak and trades size with it.
 * Touched small clouds shrink and feed the player. Below half size they destroy themselves and ask
 * the Cloud Maker for a new cloud. Big clouds shrink the player instead.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class CloudEnviroment : MonoBehaviour
{
    public List<Sprite> cloudSprites;
    public List<Sprite> cloudBigSprites;
    GameObject player;
    GameObject shadowEnv;
    GameObject cloudMakers;
    Rigidbody2D rb;
    float cloudSize = 1.0f;
    public float eatSpeed = 0.1f;
    /// <summary>
    /// Extra collision diameter; stays 0 for small clouds and is 2 to 4 for big ones.
    /// </summary>
    private float cloudBigSize;
    public int cloudType = 0;
    private int cloudStormy = 0;
    SpriteRenderer m_SpriteRenderer;

    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        player = GameObject.Find("/Scene/Oblak");
        shadowEnv = transform.GetChild(0).gameObject;
        cloudMakers = GameObject.Find("/Scene/Cloud Maker");

        m_SpriteRenderer = this.GetComponent<SpriteRenderer>();
        m_SpriteRenderer.sortingOrder = 20;

        // Seeds the shared random generator per object so each small cloud draws its own velocity.
        UnityEngine.Random.InitState(gameObject.GetInstanceID());

        if (cloudType == 1)
        {
            UnityEngine.Random.InitState(1911);
            rb.velocity = new Vector2(0.3926991f, 0.3926991f);
            int cloudNum = gameObject.GetInstanceID();
            if (cloudNum < 0)
                cloudNum *= -1;

            // Picks one of three big sprites: an id of -7 becomes 7, and 7 % 3 = 1 gives sprite 1
            // and cloudBigSize 3.
            cloudNum = cloudNum % 3;

            m_SpriteRenderer.sprite = cloudBigSprites[cloudNum];
            cloudBigSize = 2.0f + cloudNum;
            cloudSize = 1;

            m_SpriteRenderer.sortingOrder = 5;
        }
        else {
            rb.velocity = new Vector2(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(-0.5f, 0.5f));
            int cloudNum = gameObject.GetInstanceID();
            if (cloudNum < 0)
                cloudNum *= -1;
            if (cloudStormy == 0)
            {
                m_SpriteRenderer.sprite = cloudSprites[cloudNum % 3];
            }
            else
            {
                // Stormy clouds use the fourth sprite and stay still.
                m_SpriteRenderer.sprite = cloudSprites[3];
                rb.velocity = new Vector2(0.0f, 0.0f);
            }
            m_SpriteRenderer.sortingOrder = 4;
            shadowEnv.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        }

    }

    // Update is called once per frame
    void Update()
    {
        // Applied every frame so that shrinking from eating shows on screen.
        rb.transform.localScale = new Vector3(cloudSize, cloudSize, cloudSize);

        Vector3 diff = transform.position - player.transform.position; //vector between objects
        float dist = diff.magnitude;
        float p_size = player.GetComponent<PlayerInput>().getSize();

        // Touching means the distance is under half the summed sizes; a size-1 small cloud and a
        // size-1 player touch under 1 unit.
        if (dist < (cloudSize + cloudBigSize + p_size) * 0.5f) {
            if (cloudType == 1)
            {
                p_size -= Time.deltaTime * eatSpeed;
            }
            else { 
                // At eatSpeed 0.1 a size-1 cloud reaches 0.5 after 5 seconds of contact.
                cloudSize -= Time.deltaTime * eatSpeed;
                if (cloudStormy == 0)
                    p_size += Time.deltaTime * eatSpeed* 0.25f;
                if (cloudSize < 0.5)
                {
                    Destroy(gameObject);
                    cloudMakers.GetComponent<CloudsMaker>().New();
                    if (cloudStormy == 1)
                        player.GetComponent<PlayerInput>().setStorm();
                }
            }
            // Writes the changed size back for both big and small clouds.
            player.GetComponent<PlayerInput>().setSize(p_size);
        }

        // wrap around the edges
        Vector3 pos = rb.position;
        // Wraps across a 48 by 34 field, so an x of -24.5 becomes 23.5.
        if (pos.x < -24.0f) { pos.x += 48.0f; }
        else if (pos.x > 24.0f) { pos.x -= 48.0f; }

        if (pos.y < -17.0f) { pos.y += 34.0f; }
        else if (pos.y > 17.0f) { pos.y -= 34.0f; }
        rb.position = pos;
    }

    public void setSize(float s)
    {
        cloudSize = s;
    }

    public void setType(int type)
    {
        switch (type)
        {
            case 1: {
                    cloudType = 1;
                    break;
                }
            default:
                break;

        }
    }

    public void setStormy()
    {
        cloudStormy = 1;
    }

    public int getStormy()
    {
        return cloudStormy;
    }
}
