/*
 * Clones twenty synth prefabs at start-up and plays them from the number keys. Keys 0 to 9 play
 * the first ten, and the same keys with left Shift held play the other ten.
 */
using UnityEngine;

public class SynthTester : MonoBehaviour
{
    private int qty = 20;
    public GameObject[] synthObjs;
    Synthesizer[] synths;
    
    void Awake()
    {
        synths = new Synthesizer[qty];

        for (int i = 0; i < qty; i++)
        {
            // synthObjs needs at least qty entries, or this indexing throws.
            GameObject synthObj = Instantiate(synthObjs[i]);
            synthObj.transform.parent = transform;
            synths[i] = synthObj.GetComponent<Synthesizer>();
        }
    }

    void Update()
    {
        int half = qty / 2;

        for (int i = 0; i < half; i++)
        {
            if (Input.GetKeyDown(KeyCode.Alpha0 + i))
            {
                if (!Input.GetKey(KeyCode.LeftShift))
                {
                    synths[i].Play();
                }

                else
                {
                    // For example, Shift with key 3 plays synths[13].
                    synths[half + i].Play();
                }
            }
        }
    }
}
