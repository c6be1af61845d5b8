/*
 * Spawns the clouds: cloudsStart small ones away from the origin, ten clusters of big ones, and
 * single replacements on request. Each clone is parented here and configured with setSize, setType
 * and setStormy straight after Instantiate. This happens before the clone's Start reads those
 * values.
 */
using UnityEngine;

public class CloudsMaker : MonoBehaviour
{
    public GameObject cloudTemplate;
    public int cloudsStart = 20;

    public void New()
    {
        // Integer Range excludes its maximum, so x is -16 to 15 and y -9 to 8.
        float x = UnityEngine.Random.Range(-16, 16);
        float y = UnityEngine.Random.Range(-9, 9);
        GameObject cloud = GameObject.Instantiate(cloudTemplate, new Vector3(x, y, 0), this.transform.rotation, this.transform);
        cloud.GetComponent<CloudEnviroment>().setSize(1f);
        cloud.GetComponent<CloudEnviroment>().setType(0);
    }

    public void NewStormy(float x, float y)
    {
        GameObject cloud = GameObject.Instantiate(cloudTemplate, new Vector3(x, y, 0), this.transform.rotation, this.transform);
        cloud.GetComponent<CloudEnviroment>().setSize(1f);
        cloud.GetComponent<CloudEnviroment>().setType(0);
        cloud.GetComponent<CloudEnviroment>().setStormy();

    }

    // Start is called before the first frame update
    void Start()
    {
        Vector2 deadzone = new Vector2(0.0f, 0.0f);
        for (int i = 0; i < cloudsStart; i++)
        {
            float x;
            float y;
            Vector2 v;
            do
            {
                x = UnityEngine.Random.Range(-16, 16);
                y = UnityEngine.Random.Range(-9, 9);
                v = new Vector2(x, y);
            } while (Vector2.Distance(deadzone, v) < 4.0f);
            GameObject cloud = GameObject.Instantiate(cloudTemplate, new Vector3(x, y, 0), this.transform.rotation, this.transform);
            cloud.GetComponent<CloudEnviroment>().setSize(1f);
            cloud.GetComponent<CloudEnviroment>().setType(0);

        }

        // big clouds
        for (int i = 0; i < 10; i++)
        {
            // Seeding with i * 123 gives each cluster the same layout on every run.
            UnityEngine.Random.InitState(i * 123);
            // Integer Range(4, 5) always returns 4.
            int count = UnityEngine.Random.Range(4, 5);
            float x, y;
            x = UnityEngine.Random.Range(-20, 20);
            y = UnityEngine.Random.Range(-13, 13);
            for (int j = 0; j < count; j++)
            {
                GameObject cloud = GameObject.Instantiate(cloudTemplate, new Vector3(x, y, 0), this.transform.rotation, this.transform);
                // Each next cloud sits up to 2 units from the previous one, forming a chain.
                x += UnityEngine.Random.Range(-2.0f, 2.0f);
                y += UnityEngine.Random.Range(-2.0f, 2.0f);
                cloud.GetComponent<CloudEnviroment>().setType(1);
            };
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

}
