/*
 * Raises or lowers this forklift at one unit per second between local heights -0.1 and 1.75,
 * flipped by toggleForklift. The box collider is on while moving or held up and off once fully
 * lowered.
 */
using UnityEngine;

public class Forklift : MonoBehaviour
{
    private bool moveUp = false;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void toggleForklift(bool forceDown = false)
    {
        moveUp = !moveUp;
        // forceDown wins over the flip, so the forks always head down.
        if (forceDown) moveUp = false;
        CargoMissionManager.Instance.HideTutorials();
    }

    // Update is called once per frame
    void Update()
    {
        if(moveUp)
        {
            if (transform.localPosition.y < 1.75f)
            {
                transform.localPosition += new Vector3(0, Time.deltaTime, 0);
                GetComponent<BoxCollider>().enabled = true;
            }
        }
        if(!moveUp)
        {
            if(transform.localPosition.y > -0.1f)
            {
                transform.localPosition -= new Vector3(0, Time.deltaTime, 0);
                GetComponent<BoxCollider>().enabled = true;
            } else
            {
                GetComponent<BoxCollider>().enabled = false;
            }
        }
    }
}
