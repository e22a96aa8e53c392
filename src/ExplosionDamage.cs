/*
 * On awake, applies one burst of distance-scaled damage to every car and character whose root has
 * a collider inside the explosion sphere.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExplosionDamage : MonoBehaviour
{
    public float explosionRange;
    public float explosionDamage;

    void Awake()
    {
        Collider[] surroundingObjects = Physics.OverlapSphere(transform.position, explosionRange);
        HashSet<Transform> damagedRoots = new HashSet<Transform>();

        foreach (var collider in surroundingObjects)
        {
            // Each root is damaged only once, with distance measured from the first of its
            // colliders returned. Cars take four times the character damage, e.g. 10 damage at
            // distance 2 gives 5 to a character and 20 to a car.
            if (!damagedRoots.Add(collider.transform.root))
            {
                continue;
            }
            if (collider.transform.root.GetComponent<CarLife>())
            {
                collider.transform.root.GetComponent<CarLife>().TakeDamage(
                    explosionDamage * 4f / Vector3.Distance(collider.transform.position, transform.position));
            }

            if (collider.transform.root.GetComponent<CharLife>())
            {
                collider.transform.root.GetComponent<CharLife>().TakeDamage(
                    explosionDamage / Vector3.Distance(collider.transform.position, transform.position), gameObject,1);
            }
        }
    }

    void Update()
    {
    }
}
