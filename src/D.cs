using UnityEngine;

/// <summary>
/// The game's categorised log. Each category is a static delegate field, so it is called like a
/// method (D.GameLog("..."), GameLog("...") through "using static D") or with .Invoke, and can be
/// replaced to mute or redirect a category. Everything is printed through the engine's Debug log,
/// prefixed with the category; Warning and Error members log at those levels.
/// </summary>
public static class D
{
	#region Delegates

	public delegate void LogHandler(object message, Object context = null);

	#endregion // Delegates

	#region Categories

	public static LogHandler CoreLog = (message, context) => Debug.Log(Prefix("Core", message), context);
	public static LogHandler CoreWarning = (message, context) => Debug.LogWarning(Prefix("Core", message), context);
	public static LogHandler CoreError = (message, context) => Debug.LogError(Prefix("Core", message), context);

	public static LogHandler GameLog = (message, context) => Debug.Log(Prefix("Game", message), context);
	public static LogHandler GameWarning = (message, context) => Debug.LogWarning(Prefix("Game", message), context);
	public static LogHandler GameError = (message, context) => Debug.LogError(Prefix("Game", message), context);

	public static LogHandler NetLog = (message, context) => Debug.Log(Prefix("Net", message), context);
	public static LogHandler NetWarning = (message, context) => Debug.LogWarning(Prefix("Net", message), context);
	public static LogHandler NetError = (message, context) => Debug.LogError(Prefix("Net", message), context);

	public static LogHandler UILog = (message, context) => Debug.Log(Prefix("UI", message), context);
	public static LogHandler UIError = (message, context) => Debug.LogError(Prefix("UI", message), context);

	public static LogHandler AudioLog = (message, context) => Debug.Log(Prefix("Audio", message), context);
	public static LogHandler AudioWarning = (message, context) => Debug.LogWarning(Prefix("Audio", message), context);
	public static LogHandler AudioError = (message, context) => Debug.LogError(Prefix("Audio", message), context);

	public static LogHandler FoxLog = (message, context) => Debug.Log(Prefix("Fox", message), context);
	public static LogHandler FoxWarning = (message, context) => Debug.LogWarning(Prefix("Fox", message), context);
	public static LogHandler FoxError = (message, context) => Debug.LogError(Prefix("Fox", message), context);

	#endregion // Categories

	#region Methods

	/// <summary>
	/// A plain log line, prefixed with the category when one is given.
	/// </summary>
	public static void Log(object message, string category = null)
	{
		Debug.Log(category == null ? message : "[" + category + "] " + message);
	}

	private static string Prefix(string category, object message)
	{
		return "[" + category + "] " + message;
	}

	#endregion // Methods
}
