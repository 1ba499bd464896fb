/*
 * Simulates an opponent that only moves after StartRace. Each frame its speed grows by
 * acceleration per second, and its distance adds up that speed.
 */
using UnityEngine;

public class EnemyCar : MonoBehaviour
{
    public float speed;
    public float distanceTraveled;
    
    public float acceleration = 5;

    public bool raceBegun;

    public void StartRace()
    {
        raceBegun = true;
    }
    
    private void Update()
    {
        if (!raceBegun) return;
        
        speed += acceleration * Time.deltaTime;
        distanceTraveled += speed * Time.deltaTime;
    }
}
