/*
 * Drops a platform into place: Start lifts it 5 units, then each frame moves it down 20 percent of
 * the remaining offset, so the steps shrink as 1, 0.8, 0.64 and so on.
 */
using UnityEngine;

public class PlatformSpawn : MonoBehaviour
{

    Vector3 moveVector;
    float initialHeight = 5.0f;
    float speed = 0.2f;
    void Start()
    {
        moveVector = Vector3.up;
        transform.Translate(moveVector * initialHeight, Space.World);
    }

    void Update()
    {
        if (initialHeight > 0)
        {
            transform.Translate(-moveVector * initialHeight * speed, Space.World);
            initialHeight -= initialHeight * speed;
        }
    }
}
