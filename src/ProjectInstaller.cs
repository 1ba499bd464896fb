/*
 * Registers objects assigned in the inspector with the Zenject container as single instances. Any
 * class that asks for the input asset, GameManager, RacePresets or MusicManager through injection
 * receives these same objects.
 */
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;

public class ProjectInstaller : MonoInstaller
{
    [SerializeField] GameManager gameManager;
    [SerializeField] RacePresets racePresets;
    [SerializeField] MusicManager musicManager;
    /// <summary>
    /// Lets data saved under the name _inputActionMap load into this field.
    /// </summary>
    [FormerlySerializedAs("_inputActionMap")]
    [SerializeField] private UnityEngine.InputSystem.InputActionAsset _inputActionAsset;
    
    public override void InstallBindings()
    {
        Container.Bind<UnityEngine.InputSystem.InputActionAsset>()
            .FromInstance(_inputActionAsset)
            .AsSingle();
        
        Container.Bind<GameManager>()
            .FromInstance(gameManager)
            .AsSingle();

        Container.Bind<RacePresets>().FromInstance(racePresets).AsSingle();

        Container.Bind<MusicManager>()
            .FromInstance(musicManager)
            .AsSingle();
    }
}
