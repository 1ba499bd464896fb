/*
 * Runs the main menu. It bobs the camera while idle and lets the player cycle through race presets
 * with wraparound. On confirm, it hands the configs to GameManager and starts the race scene
 * preload. For five seconds it then slows the road animation and blends the camera toward its
 * target; only after that does it wait for the preload and switch scenes.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using Zenject;

public class MainMenu : MonoBehaviour
{
    [Inject] private RacePresets _racePresets;
    [Inject] private GameManager _gameManager;
    
    private bool CameraIdling = true;
    private Vector3 _cameraPosition;
    [SerializeField] private Camera _camera;
    [SerializeField] private Vector3 _cameraTarget;
    [SerializeField] private Vector3 _rotationTarget;
    private bool _moveToGameCamera;
    private float _moveStartTime;
    
    private void Start()
    {
        _cameraPosition = _camera.transform.position;
        // Gives the backdrop road a slow player speed of 0.2 with the opponent level.
        _gameManager.UpdateRoad(.2f, 0);

        _animator.SetBool(LeftPanel, true);

        // Starts at the middle entry: with 5 configs, that is index 2.
        SelectedRaceID = _racePresets.configs.Length / 2;
        selectRaceText.text = _racePresets.configs[SelectedRaceID].RaceName;
    }
    
    public void LateUpdate()
    {
        // Moves the camera 0.1 units up and down around its starting position.
        if (CameraIdling)
            _camera.transform.position = _cameraPosition + Vector3.up * (Mathf.Sin(Time.time * .8f) * .1f);
    }
    
    private static readonly int LeftPanel = Animator.StringToHash("LeftPanel");
    private static readonly int RightPanel = Animator.StringToHash("RightPanel");

    public void StartGameButton()
    {
        _animator.SetBool(RightPanel, true);
    }

    public void ConfirmButtonPressed()
    {
        StartGame();
    }
    
    public RacePresets.Difficulty DifficultySelected = RacePresets.Difficulty.Hard;
    [SerializeField] Animator _animator;

    private int SelectedRaceID;
    [SerializeField] private TextMeshProUGUI selectRaceText;

    public void DecrementSelectedRace()
    {
        // Adding the length before the modulo keeps the index from going negative: from 0 with 5
        // configs it gives 4.
        SelectedRaceID = (SelectedRaceID-1 + _racePresets.configs.Length) % _racePresets.configs.Length;
        selectRaceText.text = _racePresets.configs[SelectedRaceID].RaceName;
    }

    public void IncrementSelectedRace()
    {
        SelectedRaceID = (SelectedRaceID+1) % _racePresets.configs.Length;
        selectRaceText.text = _racePresets.configs[SelectedRaceID].RaceName;
    }

    public async Task StartGame()
    {
        _animator.SetBool(LeftPanel, false);
        _animator.SetBool(RightPanel, false);

        _gameManager.StartGame(_racePresets.GetDifficultyConfigs(DifficultySelected));
        
        // The preload runs alongside the camera blend and is only awaited afterwards.
        var racePrepared = _gameManager.InitializeRace(SelectedRaceID);

        float moveStartTime = Time.time;
        CameraIdling = false;
        float timeToBlend = 5;

        while (Time.time - moveStartTime < timeToBlend)
        {
            try
            {
                // Road speed falls from 0.2 to 0 over the first tenth of the blend (0.5 s of 5)
                // and then stays at 0.
                _gameManager.UpdateRoad(Mathf.Clamp01(.2f - (Time.time - moveStartTime) / timeToBlend * 2), 0);

                // Lerping from the current position with a growing factor eases the move out, and
                // it reaches the target as the factor nears 1.
                _camera.transform.position =
                    Vector3.Lerp(_camera.transform.position, _cameraTarget, (Time.time - moveStartTime) / timeToBlend);
                
                _camera.transform.rotation =
                    Quaternion.Lerp(_camera.transform.rotation, Quaternion.Euler(_rotationTarget),
                        (Time.time - moveStartTime) / timeToBlend);
                
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

            await Task.Yield();

            // Leaves the loop if play mode ends between frames.
            if (!Application.isPlaying)
                return;
        }
        
        await racePrepared;
        // The menu camera is switched off before the race scene takes over.
        _camera.enabled = false;
        _gameManager.ActivateRaceScene();
    }
}
