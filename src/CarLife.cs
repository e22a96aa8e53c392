/*
 * Tracks a car's health, starting at 1000; TakeDamage never lowers it below zero.
 */
using UnityEngine;

// A car's health.
public class CarLife : MonoBehaviour
{
    public float currentHealth = 1000f;

    public float CurrentHealth
    {
        get { return currentHealth; }
    }

    public void TakeDamage(float damage)
    {
        currentHealth = Mathf.Max(0f, currentHealth - damage);
    }
}
