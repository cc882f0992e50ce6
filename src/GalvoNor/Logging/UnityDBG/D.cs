namespace UnityDBG
{
	/// <summary>
	/// The log reached as UnityDBG.D (files alias it as Debug); each member forwards to the
	/// category of the global D, so a category replaced there is replaced here too.
	/// </summary>
	public static class D
	{
		public static global::D.LogHandler CoreWarning
		{
			get { return global::D.CoreWarning; }
		}

		public static global::D.LogHandler GameLog
		{
			get { return global::D.GameLog; }
		}

		public static global::D.LogHandler GameWarning
		{
			get { return global::D.GameWarning; }
		}
	}
}
