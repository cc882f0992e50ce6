using LansaRex.Android;

/// <summary>
/// Vibrates the phone. Durations are in milliseconds; a pattern alternates off and on times
/// (the first entry is a pause) and repeat is the index to loop back to, -1 to play it once, so
/// a looping pattern runs until Cancel. A single vibration does not cut into a looping pattern
/// unless it is forced; a forced one replaces whatever is running, as the phone's vibrator does.
/// </summary>
public static class Vibration
{
	#region Types

	public enum EVibrationDurations
	{
		SHORT,
		MEDIUM,
		LONG
	}

	#endregion // Types

	#region Constants

	private const long SHORT_DURATION_MS = 100;
	private const long MEDIUM_DURATION_MS = 250;
	private const long LONG_DURATION_MS = 500;

	#endregion // Constants

	#region Methods

	/// <summary>
	/// The phone's usual buzz (MEDIUM).
	/// </summary>
	public static void Vibrate(bool force = false)
	{
		Vibrate(EVibrationDurations.MEDIUM, force);
	}

	public static void Vibrate(EVibrationDurations duration, bool force = false)
	{
		Vibrate(GetDurationMilliseconds(duration), force);
	}

	public static void Vibrate(long milliseconds, bool force = false)
	{
		if (AndroidVibrator.IsLooping && !force)
		{
			return;
		}

		AndroidVibrator.Vibrate(milliseconds);
	}

	public static void Vibrate(long[] pattern, int repeat)
	{
		AndroidVibrator.Vibrate(pattern, repeat);
	}

	public static void Cancel()
	{
		AndroidVibrator.Cancel();
	}

	public static long GetDurationMilliseconds(EVibrationDurations duration)
	{
		switch (duration)
		{
			case EVibrationDurations.SHORT:
				return SHORT_DURATION_MS;
			case EVibrationDurations.LONG:
				return LONG_DURATION_MS;
			default:
				return MEDIUM_DURATION_MS;
		}
	}

	#endregion // Methods
}
