using UnityEngine;

/// <summary>
/// A shot: flies straight ahead at speed and is gone after lifeTime seconds.
/// </summary>
public class Bullet : MonoBehaviour
{
    public TypeBullet typeBullet;
    public float speed = 10f;
    public float lifeTime = 3f;

    private void Start()
    {
        Destroy(gameObject, lifeTime);
    }

    private void Update()
    {
        transform.position += transform.forward * (speed * Time.deltaTime);
    }
}
