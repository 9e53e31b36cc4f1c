/*
 * Awards this target's score to the asteroid that owns any projectile colliding with it.
 */
using UnityEngine;

public class TargetEnemy : MonoBehaviour
{
    public int score;

    private void OnCollisionEnter2D(Collision2D _other)
    {
        if(_other.gameObject.tag == "Projectile")
        {
            Ammo ammo = _other.gameObject.GetComponent<Ammo>();
            ammo.badAsteroid.AddScore(score);
        }
    }
}
