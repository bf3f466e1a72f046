using UnityEngine;

// Keeps a screen-space UI element over a world object.
public class StickGUItoWorld : MonoBehaviour
{
    public Transform targetWorldObject;
    public Vector3 offset;

    void LateUpdate()
    {
        if (targetWorldObject != null && Camera.main != null)
        {
            transform.position = Camera.main.WorldToScreenPoint(targetWorldObject.position + offset);
        }
    }
}
