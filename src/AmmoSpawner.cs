/*
 * Spawns ammo from this object's position at random intervals, reusing deactivated objects from a
 * static list that Ammo instances refill. Awake records the prefab's scale, resets the list and
 * starts the endless spawn loop.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class AmmoSpawner : MonoBehaviour
{
    public GameObject[] prefab;
    public static List<Transform> objects { get; set; }

    private float ammoScale;

    private void Awake()
    {
        ammoScale = prefab[0].transform.localScale.x;
        objects = new List<Transform>();
        StartCoroutine(RepeatSpawn());
    }

    private IEnumerator RepeatSpawn()
    {
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(0.5f, 2.0f));
            Transform ammo = GetCurrentTransform();
            // Each launch pushes the ammo along the spawner's up axis at 1 to 5 units per second.
            ammo.GetComponent<Rigidbody2D>().velocity = transform.up * Random.Range(1f, 5f);
        }
    }

    private Transform GetCurrentTransform()
    {
        Transform output;

        if (objects.Count <= 0)
        {
            output = Instantiate(prefab[Random.Range(0, 1)], transform.position, Quaternion.identity).transform;
        }
        else
        {
            // A reused object gets its position, uniform scale, layer, tag and owner reset so it
            // starts out like a fresh one.
            output = objects[0];
            output.position = transform.position;
            output.localScale = Vector3.one * ammoScale;
            output.gameObject.SetActive(true);
            output.gameObject.layer = LayerMask.NameToLayer("Ammo");
            output.gameObject.tag = "Ammo";
            output.GetComponent<Ammo>().badAsteroid = null;
            objects.Remove(output);
        }
        return output;
    }
}
