/*
 * One shared particle effect, reached through the static instance, that is moved to each requested
 * position and replayed.
 */
using UnityEngine;

public class DestroyEffect : MonoBehaviour
{
    public static DestroyEffect instance;
    private ParticleSystem ps;

    private void Awake()
    {
        instance = this;
        ps = GetComponent<ParticleSystem>();
    }

    public void Play(Vector3 _pos)
    {
        transform.position = _pos;
        ps.Play();
    }
}
