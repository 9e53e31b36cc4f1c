/*
 * Copies the main camera's rotation every frame, in edit mode too, so this object faces the
 * camera.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Billboard : MonoBehaviour
{
    private Transform mainCamera;

    private void Update()
    {
        if (!mainCamera)
        {
            mainCamera = Camera.main.transform;
        }

        transform.eulerAngles = mainCamera.eulerAngles;
    }
}
