using UnityEngine;
using UnityEngine.InputSystem;
using Zenject;
using System;

/// <summary>
/// Drives the RPM + speed simulation each physics tick.
/// </summary>
public class PlayerCar : MonoBehaviour
{
    // Speed
    [Header("Drivetrain")]
    [SerializeField] public float maxSpeed  = 80f;  // m/s ≈ 290 km/h
    /// <summary>
    /// Applied every physics step as speed *= 1 - coastDrag*dt, so this is a proportional loss, not
    /// a fixed amount.
    /// </summary>
    [SerializeField] private float coastDrag  = 0.05f;  // fraction of speed lost/sec while coasting

    // RPM
    [Header("RPM")]
    [SerializeField] private float idleRPM          = 1000f;
    [SerializeField] public  float maxRPM           = 9000f;
    [SerializeField] private float targetRPMClimbRate = 800f;  // RPM/sec at full throttle in gear
    [SerializeField] private float freeRevRate      = 3000f; // RPM/sec free-revving in neutral / clutched in
    [SerializeField] private float rpmDecayRate   = 1500f; // RPM/sec natural decay (friction + drag)

    // Power curve
    [Header("Power Curve")]
    [SerializeField] private float powerbandCenter  = 0.6f; // Bell curve peak as RPM fraction (0–1)
    [SerializeField] private float powerbandWidth   = 0.3f; // Bell curve sigma — larger = broader power
    [SerializeField] private float lowEndTorque     = 0.3f; // Baseline torque factor at idle / very low RPM

    // Shifting
    [Header("Shifting")]
    [SerializeField] private float moneyshiftSpeedPenalty = 0.5f; // Speed multiplier (e.g. 0.80 = -20 % speed), spike due to switching gears too early

    // Runtime state (readable by views / other systems)
    [NonSerialized] public float rpm;
    [NonSerialized] public float speed; // m/s
    /// <summary>
    /// While true, FixedUpdate treats the clutch as held whatever the input; RaceManager clears it
    /// at the start.
    /// </summary>
    [NonSerialized] public bool forcedClutch = true; // Force clutch until the race starts
    public float distanceTravelled;

    // Internal state
    private bool _gasPressed;
    private bool _clutchIn;
    private int  _previousGear;
    /// <summary>
    /// Seeded from rpm when the clutch goes in, so free-revving continues from the current needle
    /// position.
    /// </summary>
    private float _freeRPM; // Virtual RPM used when clutch is disengaged

    private IGearShifter _gearShifter;
    private InputActionAsset _inputActionAsset;
    private Action<InputAction.CallbackContext> _gasOn, _gasOff, _clutchOn, _clutchOff;

    [Inject]
    public void Construct(InputActionAsset inputActionAsset, IGearShifter gearShifter)
    {
        _gearShifter = gearShifter;
        _inputActionAsset = inputActionAsset;

        // The lambdas below are kept so that OnDestroy can take them off the input asset, which
        // outlives the race scene.
        inputActionAsset.FindAction("Accelerate").performed += _gasOn = _ =>
            _gasPressed = true;
        inputActionAsset.FindAction("Accelerate").canceled += _gasOff = _ =>
            _gasPressed = false;

        inputActionAsset.FindAction("Clutch").performed += _clutchOn = _ =>
        {
            _freeRPM = rpm;
            
            _clutchIn = true;
            _gearShifter.ClutchPressed();
            
        };

        inputActionAsset.FindAction("Clutch").canceled += _clutchOff = _ =>
        {
            EngageClutch();
            _gearShifter.ClutchReleased();
        };

        _gearShifter.OnGearShift += OnGearShifted;
    }

    private void OnDestroy()
    {
        _inputActionAsset.FindAction("Accelerate").performed -= _gasOn;
        _inputActionAsset.FindAction("Accelerate").canceled -= _gasOff;
        _inputActionAsset.FindAction("Clutch").performed -= _clutchOn;
        _inputActionAsset.FindAction("Clutch").canceled -= _clutchOff;
    }
    
    // RPM helpers

    /// <summary>Converts a ground speed (m/s) to engine RPM for the given gear.</summary>
    private float SpeedToRPM(float spd, int gear)
    {
        if (gear == 0) return idleRPM;
        float ratio = _gearShifter.GetGearRatio(gear);
        // Linear map, e.g. with the defaults: half of maxSpeed at ratio 1 gives 1000 + 0.5*8000 =
        // 5000 RPM. Higher ratios raise the RPM.
        return idleRPM + spd / maxSpeed * (maxRPM - idleRPM) * ratio;
    }

    /// <summary>
    /// Applies the money-shift speed penalty when a shift results in an RPM spike.
    /// </summary>
    private void OnGearShifted(int newGear)
    {
        // Can't spike when shifting into or out of neutral
        if (newGear == 0 || _previousGear == 0)
        {
            _previousGear = newGear;
            return;
        }

        // An RPM over the limit in the new gear counts as a money shift and cuts speed.
        if (SpeedToRPM(speed, newGear) > maxRPM)
        {
            speed *= moneyshiftSpeedPenalty;
        }

        _previousGear = newGear;
    }

    // Physics tick

    private void FixedUpdate()
    {
        int gear = _gearShifter.GetCurrentGear();

        // Neutral, clutch held or pre-race: the engine revs freely and the car coasts.
        if (forcedClutch || _clutchIn || gear == 0)
        {
            // Clutch in or neutral: RPM is driven by throttle, speed decelerates
            if (_gasPressed)
            {
                _freeRPM += freeRevRate * Time.fixedDeltaTime;
            }
            else
            {
                _freeRPM -= rpmDecayRate * Time.fixedDeltaTime;
            }
            _freeRPM = Mathf.Clamp(_freeRPM, idleRPM, maxRPM);

            rpm = _freeRPM;

            speed *= 1f - coastDrag * Time.fixedDeltaTime;
        }
        else
        {
            // Clutch engaged: RPM is locked to speed
            rpm = SpeedToRPM(speed, gear);
            rpm = Mathf.Clamp(rpm, idleRPM, maxRPM);

            // The 50 RPM margin stops acceleration just below the limiter.
            if (_gasPressed && rpm < maxRPM - 50)
            {
                float ratio      = _gearShifter.GetGearRatio(gear);
                float rpmRange   = maxRPM - idleRPM;
                
                // Speed gain per second that matches targetRPMClimbRate at torque 1 in this gear;
                // higher ratios give less.
                float rpmToSpeedPercentage = (targetRPMClimbRate * maxSpeed) / (rpmRange * ratio);
                
                float normalizedRPM = (rpm - idleRPM) / rpmRange;
                float bell      = (normalizedRPM - powerbandCenter) / powerbandWidth;
                // Gaussian peak at powerbandCenter, e.g. a normalized RPM of 0.9 gives bell 1 and
                // torque e^-1 ≈ 0.37 before the blend.
                float torque    = Mathf.Exp(-bell * bell);
                // The low-end floor is divided by the gear, so higher gears pull less when off the
                // powerband.
                torque          = Mathf.Lerp(lowEndTorque / gear, 1f, torque);

                speed += rpmToSpeedPercentage * torque * Time.fixedDeltaTime;

            }
            else
            {
                // Off-throttle in gear drags twice as hard as coasting.
                speed *= 1f - coastDrag*2 * Time.fixedDeltaTime;
            }

            speed = Mathf.Max(speed, 0f);

            // Recomputed after the speed change so the tachometer shows the new speed.
            rpm = SpeedToRPM(speed, gear);
            rpm = Mathf.Clamp(rpm, idleRPM, maxRPM);
        }

        speed = Mathf.Max(speed, 0f);
        distanceTravelled += speed * Time.fixedDeltaTime;
    }

    // Clutch release

    private void EngageClutch()
    {
        int gear = _gearShifter.GetCurrentGear();

        // Released in neutral: just drop the clutch flag, leave RPM as-is
        if (gear == 0)
        {
            _clutchIn = false;
            return;
        }

        // Releasing the clutch into a gear that would over-rev applies the same penalty as
        // OnGearShifted.
        if (SpeedToRPM(speed, gear) > maxRPM)
        {
            speed *= moneyshiftSpeedPenalty;
        }

        rpm = SpeedToRPM(speed, gear);
        rpm = Mathf.Clamp(rpm, idleRPM, maxRPM);

        _clutchIn = false;
    }
}
