/*
 * Each frame, rotates a needle in proportion to the player car's RPM divided by its maximum RPM.
 */
using UnityEngine;
using Zenject;

public class TachometerView : MonoBehaviour
{
    [SerializeField] private float maxNeedleAngle = 260f;
    private PlayerCar playerCar;
    [SerializeField] private RectTransform needleTransform;

    [Inject]
    public void Construct(PlayerCar playerCar)
    {
        this.playerCar = playerCar;
    }

    private void Update()
    {
        float normalizedRPM = playerCar.rpm / playerCar.maxRPM;
        float targetAngle = normalizedRPM * maxNeedleAngle;
        
        // A negative z angle turns the needle clockwise. At 4500 of 9000 RPM with the 260 default,
        // it sits at −130 degrees.
        needleTransform.localRotation = Quaternion.Euler(0, 0, -targetAngle);
    } 
}
