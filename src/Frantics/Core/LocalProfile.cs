/*
 * Lazily created singleton holding the local player's name, an id and two input settings. On
 * mobile platforms, when the flow config enables ClientSavesPlayerGuid, the constructor reuses or
 * stores the id in PlayerPrefs and loads the saved settings. Elsewhere a new id is made on each
 * construction and the settings keep their field defaults. Setting either property writes it to
 * PlayerPrefs at once.
 */
using UnityEngine;

namespace Frantics.Core
{
    public class LocalProfile
    {
        private static LocalProfile m_Instance;
        
        private int m_NeutralGyroPitch = 0;
        private int m_DefaultNeutralPitch = 0;
        
        private bool m_UseAccelerometer = false;

        private const string NeutralGyroPitchKey = "Settings:NeutralGyroPitch";
        private const string UseAccelerometerKey = "Settings:UseAccelerometer";

        private LocalProfile()
        {
	        Debug.Log("Construct");
	        Name = System.Environment.UserName;
	        // Only this branch loads saved settings; otherwise NeutralGyroPitch,
	        // DefaultNeutralPitch and UseAccelerometer stay at 0, 0 and false.
	        if (FranticsSettings.FlowConfig.ClientSavesPlayerGuid && Application.isMobilePlatform)
	        {
		        Guid = PlayerPrefs.HasKey("Guid") 
			        ? PlayerPrefs.GetString("Guid") 
			        : System.Guid.NewGuid().ToString();
		        PlayerPrefs.SetString("Guid", Guid);
		        SetDefaultValues();
	        }
	        else
	        {
				Guid = System.Guid.NewGuid().ToString();
            }
        }

        public static LocalProfile Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new LocalProfile();
                }
                return m_Instance;
            }
        }

        public string Name { get; private set; }
        public string Guid { get; private set; }

        public int NeutralGyroPitch
        {
            get => m_NeutralGyroPitch;
            set
            {
                m_NeutralGyroPitch = value;
                PlayerPrefs.SetInt(NeutralGyroPitchKey, m_NeutralGyroPitch);
                PlayerPrefs.Save();

                // This also pushes the pitch into the shared flow config, so the neutral
                // rotation's y and z become 0.
                FranticsSettings.FlowConfig.NeutralRotation = new Vector3(m_NeutralGyroPitch, 0.0f, 0.0f);
            }
        }

        public int DefaultNeutralPitch =>m_DefaultNeutralPitch;
        public bool UseAccelerometer
        {
            get => m_UseAccelerometer;
            set
            {
                m_UseAccelerometer = value;
                PlayerPrefs.SetInt(UseAccelerometerKey, m_UseAccelerometer ? 1 : 0);
                PlayerPrefs.Save();
            }
        }

        private void SetDefaultValues()
        {
            UseAccelerometer = PlayerPrefs.GetInt(UseAccelerometerKey, 0) == 1 ? true : false;
            
            // Read the default before assigning NeutralGyroPitch, because that setter overwrites
            // NeutralRotation; for example, an x of 12.6 gives a default of 13.
            m_DefaultNeutralPitch = Mathf.RoundToInt(FranticsSettings.FlowConfig.NeutralRotation.x);
            NeutralGyroPitch = PlayerPrefs.GetInt(NeutralGyroPitchKey, m_DefaultNeutralPitch);
        }
        
    }
}
