using GalvoNor;
using LansaRex.PS4;

namespace LansaRex.Trophies
{
	/// <summary>
	/// Unlocks the game's trophies on the platform's trophy service. Each trophy is unlocked once;
	/// asking again for one already unlocked does nothing. The game's rules (trophy builds only,
	/// at least one human player) are in FranticsTrophyExtention.
	/// </summary>
	public class TrophyManager
	{
		#region Variables

		private static TrophyManager m_Instance = null;

		#endregion // Variables

		#region Getters/Setters

		/// <summary>
		/// Created on first use.
		/// </summary>
		public static TrophyManager Instance
		{
			get
			{
				if (m_Instance == null)
				{
					m_Instance = new TrophyManager();
				}
				return m_Instance;
			}
		}

		#endregion // Getters/Setters

		#region Methods

		public bool IsUnlocked(TrophiesType trophy)
		{
			return PS4TrophyService.IsUnlocked((int)trophy);
		}

		public void UnlockTrophy(TrophiesType trophy)
		{
			if (PS4TrophyService.IsUnlocked((int)trophy))
			{
				D.CoreLog("TrophyManager: trophy " + trophy + " is already unlocked");
				return;
			}

			PS4TrophyService.Unlock((int)trophy);
			D.CoreLog("TrophyManager: unlocked trophy " + trophy);
		}

		#endregion // Methods
	}
}
