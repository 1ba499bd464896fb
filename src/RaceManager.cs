/*
 * Runs one race. It applies the current config's enemy acceleration, releases both cars after a
 * fixed delay, and sends road updates each frame. When either car reaches the race distance it
 * reports the result, then returns to the menu after five seconds.
 */
using UnityEngine;
using UnityEngine.Events;
using Zenject;

public class RaceManager : MonoBehaviour
{
    [Inject] private PlayerCar _playerCar;
    [Inject] private EnemyCar _enemyCar;
    [Inject] private GameManager _gameManager;

    private RaceConfig _currentRaceConfig;
    public UnityEvent<bool> RaceEnded;
    
    private async void Start()
    {
        _currentRaceConfig = _gameManager.GetCurrentRaceConfig();
        _enemyCar.acceleration = _currentRaceConfig.enemyAcceleration;
        
        // For the 7.4 s before release, the player car stays held by its forced clutch.
        await Awaitable.WaitForSecondsAsync(7.4f);
        _enemyCar.StartRace();
        _playerCar.forcedClutch = false;
    }

    private void Update()
    {
        // Player speed is scaled so that top speed gives 30, and the distance is positive when the
        // enemy leads.
        _gameManager.UpdateRoad(_playerCar.speed/_playerCar.maxSpeed * 30, _enemyCar.distanceTraveled - _playerCar.distanceTravelled);
        
        // The player is checked first, so if both cars cross in the same frame the player wins.
        if(_playerCar.distanceTravelled >=  _currentRaceConfig.raceDistance)
        {
            RaceEnded.Invoke(true);
            ReturnToMainScreen();
            // Disabling stops Update, so the end is reported only once.
            enabled = false;
            return;
        }
        
        if(_enemyCar.distanceTraveled >=  _currentRaceConfig.raceDistance)
        {
            RaceEnded.Invoke(false);
            enabled = false;
            ReturnToMainScreen();
        }
    }

    private async void ReturnToMainScreen()
    {
        await Awaitable.WaitForSecondsAsync(5);
        _gameManager.ReturnToMainScreen();
    }
}
