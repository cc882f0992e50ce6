using GalvoNor;
using GalvoNor.Audio;
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Public class you want to use everywhere in the game to call audio.
/// Use PlayAudio(AudioList.Sounds).
/// Or use the GetAudio methods for more control through the AudioClipHandle.
/// </summary>
public class AudioHelper
{
	///*
	/// Call this to play audio by name
	///*
	public static AudioClipHandle PlayAudio(string soundIdEnumName)
	{
		// Case-insensitive; an unknown name makes Enum.Parse throw.
		var audioClip = (AudioList.Sounds)Enum.Parse(typeof(AudioList.Sounds), soundIdEnumName, true);// parse is an expensive call, better call the other method
		return PlayAudio(audioClip);
	}


	/// <summary>
	/// Sets the parameter value of a mixer, for example to change the music qualities.
	/// </summary>
	/// <param name="paramName">The parameter's name.</param>
	/// <param name="value">The new value of the parameter.</param>
	public static void SetMixerParameter(string paramName, float value)
	{
		GalvoNor.KNEvents.Instance.Raise(new SetMixerParameter
		{
			ParamName = paramName,
			Value = value
		});
	}

	/// *
	///	Call to play audio by id
	/// *
	public static AudioClipHandle PlayAudio(AudioList.Sounds s)
	{
		// The enum is mapped to its sound id string before it goes into the play config.
		return PlayAudio(new GlobalAudioManager.PlayConfig { SoundID = AudioList.Get(s) });
	}

	/// <summary>
	/// Audio clips played with GetAudio will be PAUSED at the start.
	/// </summary>
	/// <param name="s">The sound id.</param>
	/// <returns>A handler for the used audio source.</returns>
	public static AudioClipHandle GetAudio(AudioList.Sounds s)
	{
		return GetAudio(s, null);
	}

	/// <summary>
	/// Audio clips played with GetAudio will be PAUSED at the start.
	/// </summary>
	/// <param name="s">The sound id.</param>
	/// <param name="target">To target a transform other than the default one.</param>
	/// <returns>A handler for the used audio source.</returns>
	public static AudioClipHandle GetAudio(AudioList.Sounds s, Transform target)
	{
		// The clip starts paused, so the caller has to start it through the returned handle.
		return PlayAudio(new GlobalAudioManager.PlayConfig
		{
			SoundID = AudioList.Get(s),
			StartPaused = true,
			Target = target
		});
	}

	/// <summary>
	/// Use this to change the music, IT WILL TAKE CARE OF STOPPING
	/// the old music if you give it a fade out value. To stick with tradition
	/// your fadeout value defaults to 0. If your old music needs to be faded out you have to set it.
	/// </summary>
	/// <param name="s">The music id.</param>
	/// <param name="fadeout">The fadeout time.</param>
	public static void ChangeMusic(AudioList.Sounds s, float fadeout = 0)
	{
		D.AudioLog("Changing music to " + s + " fadeout old one " + fadeout);

		// Use global manager to play, this will notify the music manager
		GalvoNor.KNEvents.Instance.Raise(new Frantics.ChangeMusicEvent
		{
			MusicId = s,
			FadeOut = fadeout
		});
	}

	/// <summary>
	/// Use this to change the ambient sfx. Previous one will automatically 
	/// be stopped.
	/// </summary>
	/// <param name="s"></param>
	public static void ChangeAmbient(AudioList.Sounds s)
	{
		D.AudioLog("Changing ambient to " + s);

		// Use global manager to play, this will notify the ambience manager
		GalvoNor.KNEvents.Instance.Raise(new Frantics.ChangeAmbientEvent
		{
			AmbientId = s,
		});
	}

	/// Call this to play audio by name
	public static AudioClipHandle PlayAvatarAudio(string soundIdEnumName, int avatarId, bool randomDelay = false)
	{
		var audioClip = (AudioList.Sounds)Enum.Parse(typeof(AudioList.Sounds), soundIdEnumName, true);// parse is an expensive call, better call the other method
		return PlayAvatarAudio(audioClip, avatarId, randomDelay);
	}

	/// <summary>
	/// Swaps the "Dummy" or "DUMMY" placeholder in the sound name for toUse, e.g. "Jump_Dummy" with
	/// "Fox" gives "Jump_Fox", or "FOX" for the uppercase form; it returns NONE if there is no
	/// placeholder or the result is not a defined sound.
	/// </summary>
	public static AudioList.Sounds ReplaceDummy(AudioList.Sounds dummy, string toUse)
	{
		var dummyName = AudioList.Get(dummy);
		var result = string.Empty;
		if (dummyName.Contains("Dummy"))
		{
			result = dummyName.Replace("Dummy", toUse);
		}
		else if (dummyName.Contains("DUMMY"))
		{
			// The invariant culture keeps the uppercase form the same on every system locale.
			result = dummyName.Replace("DUMMY", toUse.ToUpper(CultureInfo.InvariantCulture));
		}
		else
		{
			D.AudioError("Sound is not a dummy sound and cannot be replaced with a correct one: " + dummyName);
			return AudioList.Sounds.NONE;
		}
		AudioList.Sounds ret = AudioList.Sounds.NONE;
		if (Enum.IsDefined(typeof(AudioList.Sounds), result))
		{
			ret = (AudioList.Sounds)Enum.Parse(typeof(AudioList.Sounds), result);
		}
		else
		{
			D.AudioError("Undefined value for : " + result);
		}
		return ret;

	}

	/// *
	///	Call to play audio by id
	/// *
	public static AudioClipHandle PlayAvatarAudio(AudioList.Sounds s, int avatarId, bool randomDelay = false)
	{
		var origName = AudioList.Get(s);
		// The avatar's object name is used as the placeholder replacement, so it must match how
		// the sound names are spelled.
		var avatarName = Frantics.Core.AvatarDistributor.Instance.GetAvatarFromId(avatarId).name;
		var finalName = string.Empty;
		if (origName.Contains("Dummy"))
		{
			finalName = origName.Replace("Dummy", avatarName);
		}
		else if (origName.Contains("DUMMY"))
		{
			finalName = origName.Replace("DUMMY", avatarName.ToUpper(CultureInfo.InvariantCulture));
		}
		else
		{
			D.CoreWarning("Sound is not a dummy sound and cannot be replaced with a correct one: " + origName);
			// Returns null instead of NONE, so callers must handle a null handle.
			return null;
		}

		GlobalAudioManager.PlayConfig config = new GlobalAudioManager.PlayConfig { SoundID = finalName };
		if (randomDelay)
		{
			// Delay of 0 to 0.2 seconds so avatar sounds fired on the same frame do not all start
			// at once.
			config.Delay = UnityEngine.Random.Range(0f, 0.2f);
		}
		return PlayAudio(config);
	}

	public static AudioClipHandle PlayAudio(GlobalAudioManager.PlayConfig c)
	{
        // Overwrites any pitch randomisation the caller set whenever the global flag is on.
        if (Frantics.FranticsSettings.FlowConfig.PitchRandomization)
        {
            c.PitchRandomisation = 0.3f;
        }

        D.AudioLog("Play Audio " + c.SoundID);

        var e = new PlayAudio { Config = c };
        GalvoNor.KNEvents.Instance.Raise(e);

        // The handle is filled in by whoever handles the event during Raise; it is null if no one
        // does.
        return e.OutPlayingSource;
    }

	/// <summary>
	/// fadeOut is passed through as the stop delay.
	/// </summary>
	public static void StopAudio(AudioClipHandle clipHandler, float fadeOut = 0, bool pitch = false)
	{
		if (clipHandler == null)
		{
			D.AudioWarning("Trying to stop null AudioClipHandle!");
			return;
		}
		var stopaudio = new StopAudio
		{
			Config = new GlobalAudioManager.StopConfig
			{
				PlayingClipHandler = clipHandler,
				Delay = fadeOut,
				pitch = pitch
			}
		};
		KNEvents.Instance.Raise(stopaudio);
	}
}
