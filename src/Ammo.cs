/*
 * Pooled projectile that, once tagged as a projectile, shrinks in step with its speed and hands
 * itself back to the spawner's shared list when it shrinks away or leaves the camera view.
 */
using UnityEngine;

public class Ammo : MonoBehaviour
{
    public LayerMask layerMask;

    public float hitScreenY { get; set; }
    public BadAsteroid badAsteroid { get; set; }

    private float shrinkSpeed;
    private Vector3 currentScale;

    private Rigidbody2D rb;

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        currentScale = transform.localScale;
    }

    private void Update()
    {
        // Shrinking is 0.05 per unit of distance moved, so a scale of 1 lasts about 20 units of
        // travel.
        if (gameObject.tag == "Projectile") transform.localScale -= Vector3.one * 0.05f * (Time.deltaTime * rb.velocity.magnitude);

        if (transform.localScale.x <= 0)
        {
            DestroyEffect.instance.Play(transform.position);
            ReturnToPool();
        }
    }

    private void OnBecameInvisible()
    {
        if (gameObject.activeSelf) ReturnToPool();
    }

    private void ReturnToPool()
    {
        gameObject.SetActive(false);
        AmmoSpawner.objects.Add(transform);
    }
}
