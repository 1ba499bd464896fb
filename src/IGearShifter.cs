/*
 * Contract for a gearbox: gear ratios by index, the current gear, clutch press and release, and a
 * gear-shift callback.
 */
using System;

public interface IGearShifter 
{
    public float GetCurrentGearRatio();
    public float[] Gears { get; }
    public int GetCurrentGear();

    public float GetGearRatio(int gear);

    public void ClutchPressed();

    public void ClutchReleased();

    public Action<int> OnGearShift { get; set; }
}
