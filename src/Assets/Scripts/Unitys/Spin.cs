using UnityEngine;

// Turns its transform around Z all the time.
public class Spin : MonoBehaviour
{
    public float speed = 90f; // degrees per second
    float angle;

    void Update()
    {
        angle = (angle + speed * Time.deltaTime) % 360f;
        transform.localRotation = Quaternion.Euler(0, 0, angle);
    }
}
