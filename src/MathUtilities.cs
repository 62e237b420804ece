/*
 * Converts floats between ranges, percents and decibels, splits seconds into time parts and
 * interpolates integers in fixed point; each method is stateless and stands alone.
 */
using UnityEngine;

public class MathUtilities
{
    public static float ValueToPercent(float value, Vector2 minMax)
    {
        // minMax.x is the low end and minMax.y the high end, so value 15 with (10, 20) gives 50.
        return (value - minMax.x) / (minMax.y - minMax.x) * 100.0f;
    }

    public static float PercentToValue(float value, Vector2 minMax)
    {
        return (minMax.y - minMax.x) * (value / 100.0f) + minMax.x;
    }

    public static float RemapValue(float value, float fromMin, float fromMax, float toMin, float toMax)
    {
        float percent = (value - fromMin) / (fromMax - fromMin);
        return (toMax - toMin) * percent + toMin;
    }

    public static float RemapValueClamped(float value, float fromMin, float fromMax, float toMin, float toMax)
    {
        float percent = (value - fromMin) / (fromMax - fromMin);
        // Same mapping as RemapValue, then held inside toMin..toMax.
        return Mathf.Clamp((toMax - toMin) * percent + toMin, toMin, toMax);
    }

    public static float NormalizedToValue(float value, Vector2 minMax)
    {
        return (minMax.y - minMax.x) * value + minMax.x;
    }

    public static float LinearToDecibel(float linear)
    {
        float dB;

        // Values at or below 0.001 floor to -144 dB instead of taking a log; 0.5 gives about -6.02
        // dB.
        if (linear > 0.001f)
        {
            dB = 20.0f * Mathf.Log10(linear);
        }
        else
        {
            dB = -144.0f;
        }

        return dB;
    }

    public static float DecibelToLinear(float dB)
    {
        float linear = Mathf.Pow(10.0f, dB / 20.0f);

        return linear;
    }

    public static void SecondsToTime(float value, out int days, out int hours, out int minutes, out int seconds)
    {
        int numSeconds = (int)value;
        days = numSeconds / 86400;
        hours = numSeconds / 3600;
        // Minutes and seconds come from the remainder within the hour: 3725 gives minutes 2 and
        // seconds 5.
        minutes = (numSeconds % 3600) / 60;
        seconds = (numSeconds % 3600) % 60;
    }

    public static int LerpInt(int a, int b, float f)
    {
        // f is scaled to steps of 1/1024 and the shift divides by 1024: a 10, b 20, f 0.5 gives
        // (5120 + 10240) >> 10 = 15.
        int convertedPercent = (int)(f * 1024);
        return (a * (1024 - convertedPercent) + b * convertedPercent) >> 10;

    }

    public static long LerpLong(long a, long b, float f)
    {
        long convertedPercent = (long)(f * 1024);
        return (a * (1024 - convertedPercent) + b * convertedPercent) >> 10;
    }
}
