/*
 * Mirrors GameManager events in the road scene. At injection it subscribes to road updates, enemy
 * changes, race start and reset, and it then drives the road animator, the engine sounds and which
 * enemy car model is shown.
 */
using UnityEngine;
using Zenject;

public class RoadVisualsView : MonoBehaviour
{
    [SerializeField] private Transform playerCar;
    [SerializeField] private Transform EnemyCar;
    [SerializeField] private Animator RoadVisualsAnimotor;
    [SerializeField] private CarEngineSounds carEngineSounds;

    [Inject]
    public void Construct(GameManager gameManager)
    {
        gameManager.OnRoadUpdate.AddListener(UpdateAnimations);
        gameManager.EnemyCarChanged.AddListener(SetEnemyCarSprite);
        gameManager.StartRace.AddListener(PlayStartLight);
        gameManager.ResetRaceVisuals.AddListener(ResetVisuals);
    }

    public void PlayStartLight()
    {
        RoadVisualsAnimotor.SetTrigger("Start");
    }

    public void ResetVisuals()
    {
        RoadVisualsAnimotor.enabled = false;
        // Turning the animator off and on again returns it to its default state.
        RoadVisualsAnimotor.enabled = true;
    }
    public void UpdateAnimations(float playerSpeed, float opponentDistance)
    {
        // With the +3 offset, level cars give 3.
        RoadVisualsAnimotor.SetFloat("OpponentCarDistance", opponentDistance+3);
        RoadVisualsAnimotor.SetFloat("PlayerCarSpeed", playerSpeed);
        // Top speed arrives as 30 and becomes 3 here. The clamp keeps the value between 0 and 10.
        carEngineSounds.CurrentSpeed = Mathf.Clamp(playerSpeed / 10, 0, 10);
    }

    public void SetEnemyCarSprite(int spriteID)
    {
        foreach (Transform child in EnemyCar)
            child.gameObject.SetActive(false);

        // Only the child at spriteID stays visible, so the ID must be below the child count.
        EnemyCar.GetChild(spriteID).gameObject.SetActive(true);
    }
}
