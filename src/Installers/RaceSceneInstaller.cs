/*
 * Zenject installer that registers four scene objects, assigned in the inspector, in the container
 * so other components can receive them by injection.
 */
using UnityEngine;
using Zenject;

namespace Installers
{
    public class RaceSceneInstaller : MonoInstaller
    {
        [SerializeField] private PlayerCar playerCar;
        [SerializeField] private PlayerGearShifter playerGearShifter;
        [SerializeField] private EnemyCar enemyCar;
        [SerializeField] private RaceManager raceManager;

        public override void InstallBindings()
        {
            Container.Bind<PlayerCar>().FromInstance(playerCar).AsSingle();
            // Binds the instance under each interface it implements as well as under its own type,
            // so consumers can ask for it by interface.
            Container.BindInterfacesAndSelfTo<PlayerGearShifter>().FromInstance(playerGearShifter);
            Container.Bind<EnemyCar>().FromInstance(enemyCar).AsSingle();
            Container.Bind<RaceManager>().FromInstance(raceManager).AsSingle();
        }
    }
}
