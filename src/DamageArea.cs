/*
 * While a collider with CharLife on its own object stays in this trigger, it loses damage points
 * per second, scaled by the frame time.
 */
using UnityEngine;

public class DamageArea : MonoBehaviour
{
    public float damage;

    void OnTriggerStay (Collider col)
    {
        var charLife = col.GetComponent<CharLife>();

        if(charLife)
        {
            charLife.TakeDamage(damage * Time.deltaTime);
        }
    }
}
