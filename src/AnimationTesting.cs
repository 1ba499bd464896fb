/*
 * Each frame, drives two animator floats from the injected player and enemy cars.
 */
using UnityEngine;
using Zenject;

public class AnimationTesting : MonoBehaviour
{
    [SerializeField] private Animator animator;
    [SerializeField] private double Speed;
    [SerializeField] private double Opponent;

    [Inject] private PlayerCar _playerCar;
    [Inject] private EnemyCar _enemyCar;

    private void Update()
    {
        // The speed is scaled so that top speed gives 30: half of maxSpeed gives 15.
        animator.SetFloat("PlayerCarSpeed", _playerCar.speed/_playerCar.maxSpeed * 30);
        // The value is positive when the enemy leads, and the +3 makes level cars read 3.
        animator.SetFloat("OpponentCarDistance", _enemyCar.distanceTraveled - _playerCar.distanceTravelled + 3);
    }
}
