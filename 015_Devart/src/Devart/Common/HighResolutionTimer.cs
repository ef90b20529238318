/*
 * Measures elapsed time in seconds with the Windows performance counter, or with
 * Environment.TickCount milliseconds when the counter can't be read. The static constructor reads
 * the counter frequency and calibrates once. Callers take a value from GetTimestamp and later pass
 * it to GetElapsedSeconds.
 */
using System;
using System.Runtime.InteropServices;

namespace Devart.Common
{
  internal static class HighResolutionTimer
  {
    private static bool isHighResolution = true;
    private static double secondsPerTick;
    private static double calibrationOffset = 0.0;

    [DllImport("kernel32.dll", EntryPoint = "QueryPerformanceCounter")]
    private static extern short QueryPerformanceCounter(ref long value);

    [DllImport("kernel32.dll", EntryPoint = "QueryPerformanceFrequency")]
    private static extern short QueryPerformanceFrequency(ref long value);

    static HighResolutionTimer()
    {
      Init();
    }

    private static void Init()
    {
      long frequency = 0;
      isHighResolution = SafeGetFrequency(ref frequency) != 0;
      if (isHighResolution)
      {
        secondsPerTick = 1.0 / (double) frequency;
        long start = GetTimestamp();
        for (int i = 0; i < 999; ++i)
        {
          GetElapsedSeconds(GetTimestamp());
        }
        // The loop plus this call make about 1000 readings, so the total times 0.001 is the cost
        // of one reading. For example, 0.002 s in total gives an offset of -0.000002 s on every
        // later result.
        calibrationOffset = -GetElapsedSeconds(start) * 0.001;
      }
    }

    public static long GetTimestamp()
    {
      if (isHighResolution)
      {
        long ticks = 0;
        isHighResolution = SafeGetTicks(ref ticks) != 0;
        return ticks;
      }
      uint tickCount = (uint) Environment.TickCount;
      return tickCount;
    }

    public static double GetElapsedSeconds(long startTimestamp)
    {
      if (isHighResolution)
      {
        long ticks = 0;
        SafeGetTicks(ref ticks);
        double seconds = (ticks - startTimestamp) * secondsPerTick + calibrationOffset;
        // The negative offset can push very short intervals below zero.
        if (seconds < 0.0)
          seconds = 0.0;
        return seconds;
      }
      uint start = (uint) startTimestamp;
      uint now = (uint) Environment.TickCount;
      // The millisecond difference is scaled to seconds, so 1500 ticks gives 1.5 s.
      return (now > start ? now - start : start - now) * 0.001;
    }

    private static short SafeGetTicks(ref long value)
    {
      try
      {
        return HighResolutionTimer.QueryPerformanceCounter(ref value);
      }
      catch (EntryPointNotFoundException)
      {
      }
      // A zero result makes Init and GetTimestamp switch to TickCount mode.
      value = 0L;
      return 0;
    }

    private static short SafeGetFrequency(ref long value)
    {
      try
      {
        return HighResolutionTimer.QueryPerformanceFrequency(ref value);
      }
      catch (EntryPointNotFoundException)
      {
      }
      value = 0L;
      return 0;
    }
  }
}
