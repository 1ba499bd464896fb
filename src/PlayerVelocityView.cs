/*
 * Shows the injected player car's speed as text each frame, converted from metres per second to
 * km/h.
 */
using TMPro;
using UnityEngine;
using Zenject;

[RequireComponent(typeof(TextMeshProUGUI))]
public class PlayerVelocityView : MonoBehaviour
{
    private TextMeshProUGUI _text;
    private PlayerCar _playerCar;

    private void Awake()
    {
        _text = GetComponent<TextMeshProUGUI>();
    }

    [Inject]
    public void Construct(PlayerCar playerCar)
    {
        _playerCar = playerCar;
    }

    private void Update()
    {
        // Multiplying by 3.6 converts m/s to km/h: 20 m/s shows as 72.0 km/h.
        _text.text = $"{_playerCar.speed*3.6f:F1} km/h";
    }
}
