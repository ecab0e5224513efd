/*
 * Tracks regenerating mission stamina from a server-sent cap, rate, overflow and an
 * elapsed-seconds offset. The offset is turned into a local basis time, and every derived value
 * (balance, timers) is recomputed from the current clock on each read.
 */
using System;
using static JsonSerializable;

public class MissionStamina : ISerializable
{
    private DateTime basisTime;

    public int Max;
    public int Overflow;
    public float Rate;

    public MissionStamina() { }

    public void Serialize(IStreamSerializer s)
    {
        s.Serialize("regen_max", ref Max);
        s.Serialize("regen_rate", ref Rate);
        float secondsFromBasis = -1f;
        // When Serialize returns true, -1 means there is no basis, so the balance reads as full.
        // Any other value back-dates the basis from the local clock.
        if (s.Serialize("seconds_from_basis", ref secondsFromBasis))
            basisTime = secondsFromBasis == -1f ? DateTime.MinValue : DateTime.Now.AddSeconds(-secondsFromBasis);
        s.Serialize("overflow", ref Overflow);
    }

    // KEEP PRIVATE
    // the actual property is 'basisTime'
    private int SecondsFromBasis
    {
      get
      {
        if (basisTime == DateTime.MinValue)
          return -1;

        return (int)DateTime.Now.Subtract(basisTime).TotalSeconds;
      }
    }

    public int Balance
    {
        get
        {
            // Overflow stacks on top of a full bar and skips the regeneration math.
            if (Overflow > 0)
                return Overflow + Max;

            int secondsFromBasis = SecondsFromBasis;
            if (secondsFromBasis == -1)
                return Max;

            // Worked example: Rate 0.5, Max 5, 7 seconds elapsed gives 3.5, which truncates to 3.
            float balance = secondsFromBasis * Rate;
            if (balance < Max)
                return (int)balance;
            return Max;
        }
    }

    public string BuildTimerText()
    {
      if (Balance < Max)
      {
        return LanguageManager.Get("EnergyReplenishMessage", Timestamp.FormatSecondsFromNow(SecondsToNextRegeneration), Timestamp.FormatSecondsFromNow(SecondsToRegenerationCompletion));
      }
      return LanguageManager.Get("EnergyFullMessage");
    }

    public bool Regenerating { get { return Balance < Max; } }
    public int IncrementInterval { get { return (int)(1.0 / Rate); } }
    /// <summary>
    /// With Rate 0.5 the interval is 2 seconds; 7 seconds elapsed gives 2 - 7 % 2 = 1 second to the
    /// next point.
    /// </summary>
    public int SecondsToNextRegeneration { get { return IncrementInterval - (SecondsFromBasis % IncrementInterval); } }
    public int SecondsToRegenerationCompletion
    {
        get
        {
            int timer = SecondsToNextRegeneration;
            // Continuing the example: balance 3 of 5 leaves 2 points. That gives 1 + (2 - 1) * 2 =
            // 3 seconds, reaching Max at 10 seconds elapsed.
            int numIntervals = (Max - Balance);
            if (numIntervals > 1)
                timer += (numIntervals - 1) * IncrementInterval;
            return timer;
        }
    }
}
