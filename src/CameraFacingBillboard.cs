using UnityEngine;

// Attach this script as a parent to other game objects to ensure they are always facing the camera.
public class CameraFacingBillboard : MonoBehaviour
{
    Camera mainCam;
    private void Awake()
    {
        mainCam = Camera.main;
    }

    void Update()
    {
        var position = mainCam.transform.position - transform.position;
        // Dropping x and z keeps only the height difference, so LookAt targets a point level with
        // the object, and it turns only about its vertical axis.
        position.x = position.z = 0.0f;

        transform.LookAt(mainCam.transform.position - position);
    }
}
