/*
 * Holds the chosen race list and the current race index, and moves play between the menu and race
 * scenes by loading one additively and activating it only when asked. All scene changes share one
 * ScenePreloader, so each Activate releases whichever load the last Preload started. UnityEvents
 * pass road, enemy-car, race-start and reset notices to view components.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using Zenject;

public class GameManager : MonoBehaviour
{
    public class ScenePreloader
    {
        public async Task Preload(string sceneName)
        {
            _sceneName = sceneName;
            _loadOp = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            // Holding activation lets the load finish its work without entering the scene until
            // Activate is called.
            _loadOp.allowSceneActivation = false;

            // While activation is held, Unity stops progress at 0.9, so this wait ends once
            // loading is done but the scene is not yet active.
            while (_loadOp.progress < 0.9f)
                await Task.Yield();
        }

        public void Activate() => _loadOp.allowSceneActivation = true;
        private AsyncOperation _loadOp;
        private string _sceneName;
    }
    readonly ScenePreloader _scenePreloader = new ScenePreloader();
    
    private async void Awake()
    {
        await _scenePreloader.Preload("MainMenuScene");
        _scenePreloader.Activate();
    }
    
    
    public int CurrentRaceID;
    public RaceConfig[] raceConfigs;

     public UnityEvent<float, float> OnRoadUpdate;
     public UnityEvent<int> EnemyCarChanged;
     
     [Inject] private MusicManager musicManager;
     
     public void StartGame(RaceConfig[] configs)
     {
         CurrentRaceID = 0;
         raceConfigs = configs;
     }

     public async Task InitializeRace(int raceConfigID)
     {
         // An ID at or past the array length throws before any event is sent or any load begins.
         if (raceConfigID >= raceConfigs.Length)
         {
             throw new System.Exception("Invalid race config ID");
         }
        
         // Listeners swap the enemy model before the race scene starts loading.
         EnemyCarChanged?.Invoke(raceConfigs[raceConfigID].EnemyCarID);
         CurrentRaceID = raceConfigID;
         await _scenePreloader.Preload("RaceScene");
     }

     public RaceConfig GetCurrentRaceConfig()
     {
        return raceConfigs[CurrentRaceID];
     }

     public void UpdateRoad(float playerSpeed, float opponentDistance)
     {
         OnRoadUpdate?.Invoke(playerSpeed, opponentDistance);
     }

     public UnityEvent StartRace;
     public UnityEvent ResetRaceVisuals;

     public async Task ReturnToMainScreen()
     {
         await _scenePreloader.Preload("MainMenuScene");
         musicManager.PlayMenuMusic();
         _scenePreloader.Activate();
         // The race scene is unloaded only after the menu is released, so the two scenes briefly
         // coexist.
         SceneManager.UnloadSceneAsync("RaceScene");
         ResetRaceVisuals?.Invoke();
     }

     public void ActivateRaceScene()
     {
        // Activate here releases the race scene load started by InitializeRace, so that call must
        // come first.
        SceneManager.UnloadSceneAsync("MainMenuScene");
        _scenePreloader.Activate();
        musicManager.PlayGameMusic();
        StartRace?.Invoke();
    }
}
