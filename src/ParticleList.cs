/// <summary>
/// Maps each named particle effect in ParticleSystems to the string that ParticleHelper sends on as
/// PlayConfig.Name. Every member except NONE has its own case in Get, which returns a mixed-case
/// spelling of the member name. NONE, and any integer cast to the enum that matches no member, fall
/// through the switch and yield null. Adding an effect therefore needs both a new enum member and a
/// matching case, or Get returns null for it.
/// </summary>
public class ParticleList
{
	/// <summary>
	/// Each member has an explicit integer instead of one based on its position. Inserting,
	/// removing or reordering members therefore leaves every other member's value unchanged. A new
	/// member needs a value not already in use: C# allows two members to share a value, but the
	/// switch in Get could not then list both, because duplicate case constants do not compile.
	/// </summary>
	public enum ParticleSystems
	{
		/// <summary>
		/// Zero is the default value of this enum. An unassigned field of this type is therefore
		/// NONE, which has no case in Get and maps to a null name.
		/// </summary>
		NONE															= 0,
		
		/// <summary>
		/// Each name is PRT_, then a group word, then the effect. Get keeps the words in this order
		/// and only changes letter case and, in places, word breaks.
		/// </summary>
		PRT_DIR_BUBBLES_A 												= 903568650,
		PRT_DIR_CONFETTISHOT											= 384923555,
		PRT_DIR_EDGEBURST												= 113977336,
		PRT_DIR_SCIENCE_A												= 1403993438,
		PRT_DIR_SMOKE_LARGE												= 1304520225,
		PRT_DIR_SMOKE_SMALL												= 1653151522,
		PRT_DIR_CONFETTISHOT_DOUBLESIZE									= 1260264617,
		PRT_DIR_MESH_FLAME_A											= 749608706,
		PRT_DIR_MESH_FLAME_B											= 845340453,
		PRT_DIR_METEORCORONA											= 1569958903,
		PRT_DIR_SMOKETRAIL_SMALL										= 100203793,
		PRT_DIR_SPARKLER_A												= 1745779511,
		PRT_DIR_SPARKLER_EXHAUST										= 442845079,
		PRT_DIR_SPEEDTRAIL												= 722761237,
		PRT_DIR_STEAM_A													= 1607813894,
		PRT_DIR_WIND													= 1769126916,
		PRT_IMP_DEBRIS_A												= 36371916,
		PRT_IMP_GENERICCLAY												= 1840313066,
		PRT_IMP_ICE														= 587053466,
		PRT_IMP_SMOKE													= 1596536247,
		PRT_IMP_SPARKS													= 269803447,
		PRT_IMP_STARS													= 911614177,
		PRT_IMP_WHITEPUFF												= 1228314267,
		PRT_IMP_WHITEPUFF_SMALL											= 726152645,
		PRT_OMNI_ELECTRICSPHERE											= 827399347,
		PRT_OMNI_EXPLOSION_TOONY										= 1442497235,
		PRT_OMNI_FIRECRACKER											= 55988819,
		PRT_OMNI_FIREWORKS_GREEN										= 683529479,
		PRT_OMNI_FIREWORKS_RED											= 624817846,
		PRT_OMNI_FIREWORKS_YELLOW										= 2020962983,
		PRT_OMNI_ICESKIDDING											= 682758283,
		PRT_OMNI_SPARKS_A												= 709267988,
		PRT_SUR_BUBBLES_A												= 783497150,
		PRT_SUR_CRACKS_A												= 2096429683,
		PRT_VOL_BUBBLES_A												= 189644065,
		PRT_VOL_CONFETTI_A												= 678532217,
		PRT_VOL_FLOATINGDOTS											= 2142055331,
		/// <summary>
		/// From here on, members are no longer grouped by prefix. DIR, IMP, JOG, OMNI and VOL
		/// entries are mixed, so finding all members of one group means scanning the whole list.
		/// </summary>
		PRT_DIR_COINPICKUP												= 628585362,
		PRT_DIR_DASH													= 1954795934,
		PRT_DIR_BUBBLES_A_SMALL											= 809989557,
		PRT_IMP_SMOKE_LOOP												= 234236781,
		PRT_IMP_POPSICLESPLINTERS										= 1769983103,
		PRT_DIR_CLAYSPRAY												= 1921690719,
		PRT_DIR_CONFETTISHOT_GUN										= 1133027389,
		PRT_JOG_COLLISIONEFFECT											= 62219469,
		PRT_DIR_SMOKE_SMALL_SHORT										= 199537826,
		PRT_JOG_GENERICWHITEPUFF_A										= 769817168,
		PRT_OMNI_COINSPAWN												= 1521236370,
		PRT_DIR_LIQUIDSPLASH											= 1438390038,
		PRT_VOL_NASTYFLIES												= 1692581466,
		PRT_IMP_WHITEPUFF_LARGE											= 1342002988,
		PRT_DIR_MESH_FLAME_NITRO										= 196020526,
		PRT_IMP_VIALBREAK												= 2036160747,
		PRT_IMP_SHOCKWAVE_A												= 1837646754,
		PRT_IMP_SHOCKWAVE_HEAVY											= 470150084,
		PRT_IMP_SHOCKWAVE_POWER											= 420862896,
		PRT_IMP_MINE													= 817447424,
		/// <summary>
		/// A few members, such as this one and PRT_FREEZERAY, have no group word after PRT_. Get
		/// maps them the same way, e.g. to PRT_Ball_Explode and PRT_FreezeRay.
		/// </summary>
		PRT_BALL_EXPLODE												= 2057653778,
		PRT_IMP_EDGEEXPLOSION											= 943096128,
		PRT_VOL_ELECTRICARCS											= 503856466,
		PRT_DIR_CHESTNUT_STUN											= 1406096571,
		PRT_IMP_EXHAUST													= 863105983,
		PRT_DIR_SMOKE_OLD_THRUSTER										= 1965988376,
		PRT_OMNI_WHITESPACESKIDDING										= 373766074,
		PRT_IMP_DENSEPOOF_SMALL											= 1550265783,
		PRT_IMP_EDGEEXPLOSIONSNAPPY										= 954739233,
		PRT_IMP_DONUTSPRINGLES_SMALL									= 948907503,
		PRT_IMP_DONUTSPRINGLES_BIG										= 1369780347,
		PRT_IMP_LAZERHIT												= 1417886294,
		PRT_OMNI_HOTSAUCE												= 1675529672,
		PRT_FREEZERAY													= 1401905950,
		PRT_IMP_BOOMBLAST												= 1707468336,
		PRT_IMP_LOCKBOMBLEVEL1											= 1364809527,
		PRT_IMP_LOCKBOMBLEVEL2											= 646377316,
		PRT_IMP_LOCKBOMBLEVEL3											= 1572000111,
		PRT_IMP_LEAFPUFF												= 739805827,
		PRT_IMP_DONUTPICKUP												= 1062150132,
		PRT_IMP_ICE_SMALL												= 213390964,
		PRT_VOL_ICECUBE_MELTING											= 600508464,
		PRT_DIR_FREEZE_RAY_SHOT											= 396542781,
		PRT_OMNI_EXPLOSION_TOONY_LARGE									= 871821059,
		PRT_OMNI_ICECUBE_BREAK											= 1158403411,
		PRT_IMP_EARTHQUAKE												= 233302094,
		PRT_DIR_SMOKETRAIL_LARGE										= 1469076667,
		PRT_DIR_SMOKE_JET_FINAL											= 551498877,
		PRT_OMNI_JETPACK_HOVER											= 2084167834,
		PRT_IMP_INVISIBLEWALLHIT										= 1416273674,
	}

    /// <summary>
    /// A plain switch with one case per named member. For example, PRT_DIR_CONFETTISHOT_DOUBLESIZE
    /// returns PRT_Dir_ConfettiShot_DoubleSize. Each string is written out by hand, not computed
    /// from the enum name, so renaming a member does not change its string, and editing a string
    /// does not change the member.
    /// </summary>
    public static string Get(ParticleSystems ps)
    {
		// Starts as null and stays null when no case matches. That happens for NONE and for any
		// cast integer outside the listed members. There is no default branch, and no exception is
		// thrown.
		string returnValue = null;
		
		switch (ps)
        {
		// Each case assigns a fixed literal and breaks. The literal keeps the enum's word order
		// but uses mixed case, and may split a joined word: PRT_IMP_GENERICCLAY becomes
		// PRT_Imp_GenericClay.
		case ParticleSystems.PRT_DIR_BUBBLES_A:
				returnValue = "PRT_Dir_Bubbles_A";
				break;
			case ParticleSystems.PRT_DIR_CONFETTISHOT:
				returnValue = "PRT_Dir_ConfettiShot";
				break;
			case ParticleSystems.PRT_DIR_EDGEBURST:
				returnValue = "PRT_Dir_EdgeBurst";
				break;
			case ParticleSystems.PRT_DIR_SCIENCE_A:
				returnValue = "PRT_Dir_Science_A";
				break;
			case ParticleSystems.PRT_DIR_SMOKE_LARGE:
				returnValue = "PRT_Dir_Smoke_Large";
				break;
			case ParticleSystems.PRT_DIR_SMOKE_SMALL:
				returnValue = "PRT_Dir_Smoke_Small";
				break;
			case ParticleSystems.PRT_DIR_CONFETTISHOT_DOUBLESIZE:
				returnValue = "PRT_Dir_ConfettiShot_DoubleSize";
				break;
			case ParticleSystems.PRT_DIR_MESH_FLAME_A:
				returnValue = "PRT_Dir_Mesh_Flame_A";
				break;
			case ParticleSystems.PRT_DIR_MESH_FLAME_B:
				returnValue = "PRT_Dir_Mesh_Flame_B";
				break;
			case ParticleSystems.PRT_DIR_METEORCORONA:
				returnValue = "PRT_Dir_MeteorCorona";
				break;
			case ParticleSystems.PRT_DIR_SMOKETRAIL_SMALL:
				returnValue = "PRT_Dir_SmokeTrail_Small";
				break;
			case ParticleSystems.PRT_DIR_SPARKLER_A:
				returnValue = "PRT_Dir_Sparkler_A";
				break;
			case ParticleSystems.PRT_DIR_SPARKLER_EXHAUST:
				returnValue = "PRT_Dir_Sparkler_Exhaust";
				break;
			case ParticleSystems.PRT_DIR_SPEEDTRAIL:
				returnValue = "PRT_Dir_SpeedTrail";
				break;
			case ParticleSystems.PRT_DIR_STEAM_A:
				returnValue = "PRT_Dir_Steam_A";
				break;
			case ParticleSystems.PRT_DIR_WIND:
				returnValue = "PRT_Dir_Wind";
				break;
			case ParticleSystems.PRT_IMP_DEBRIS_A:
				returnValue = "PRT_Imp_Debris_A";
				break;
			case ParticleSystems.PRT_IMP_GENERICCLAY:
				returnValue = "PRT_Imp_GenericClay";
				break;
			// PRT_IMP_ICE returns PRT_Imp_Ice, and PRT_IMP_ICE_SMALL further down returns
			// PRT_Imp_Ice_Small. The two names differ only by the suffix.
			case ParticleSystems.PRT_IMP_ICE:
				returnValue = "PRT_Imp_Ice";
				break;
			case ParticleSystems.PRT_IMP_SMOKE:
				returnValue = "PRT_Imp_Smoke";
				break;
			case ParticleSystems.PRT_IMP_SPARKS:
				returnValue = "PRT_Imp_Sparks";
				break;
			case ParticleSystems.PRT_IMP_STARS:
				returnValue = "PRT_Imp_Stars";
				break;
			// This one and its _SMALL and _LARGE variants map to three separate literals, with the
			// suffixes written _Small and _Large.
			case ParticleSystems.PRT_IMP_WHITEPUFF:
				returnValue = "PRT_Imp_WhitePuff";
				break;
			case ParticleSystems.PRT_IMP_WHITEPUFF_SMALL:
				returnValue = "PRT_Imp_WhitePuff_Small";
				break;
			case ParticleSystems.PRT_OMNI_ELECTRICSPHERE:
				returnValue = "PRT_Omni_ElectricSphere";
				break;
			case ParticleSystems.PRT_OMNI_EXPLOSION_TOONY:
				returnValue = "PRT_Omni_Explosion_Toony";
				break;
			case ParticleSystems.PRT_OMNI_FIRECRACKER:
				returnValue = "PRT_Omni_FireCracker";
				break;
			// The three fireworks members differ only in their last word and map to
			// PRT_Omni_FireWorks_Green, _Red and _Yellow. FIREWORKS is split into FireWorks.
			case ParticleSystems.PRT_OMNI_FIREWORKS_GREEN:
				returnValue = "PRT_Omni_FireWorks_Green";
				break;
			case ParticleSystems.PRT_OMNI_FIREWORKS_RED:
				returnValue = "PRT_Omni_FireWorks_Red";
				break;
			case ParticleSystems.PRT_OMNI_FIREWORKS_YELLOW:
				returnValue = "PRT_Omni_FireWorks_Yellow";
				break;
			case ParticleSystems.PRT_OMNI_ICESKIDDING:
				returnValue = "PRT_Omni_IceSkidding";
				break;
			case ParticleSystems.PRT_OMNI_SPARKS_A:
				returnValue = "PRT_Omni_Sparks_A";
				break;
			case ParticleSystems.PRT_SUR_BUBBLES_A:
				returnValue = "PRT_Sur_Bubbles_A";
				break;
			case ParticleSystems.PRT_SUR_CRACKS_A:
				returnValue = "PRT_Sur_Cracks_A";
				break;
			case ParticleSystems.PRT_VOL_BUBBLES_A:
				returnValue = "PRT_Vol_Bubbles_A";
				break;
			case ParticleSystems.PRT_VOL_CONFETTI_A:
				returnValue = "PRT_Vol_Confetti_A";
				break;
			case ParticleSystems.PRT_VOL_FLOATINGDOTS:
				returnValue = "PRT_Vol_FloatingDots";
				break;
			case ParticleSystems.PRT_DIR_COINPICKUP:
				returnValue = "PRT_Dir_CoinPickup";
				break;
			case ParticleSystems.PRT_DIR_DASH:
				returnValue = "PRT_Dir_Dash";
				break;
			// The returned suffix here is lowercase "small", whereas PRT_IMP_WHITEPUFF_SMALL
			// returns "_Small". The literal is sent unchanged, so these spellings are distinct
			// strings.
			case ParticleSystems.PRT_DIR_BUBBLES_A_SMALL:
				returnValue = "PRT_Dir_Bubbles_A_small";
				break;
			// The suffix is lowercase "loop" in the returned name, as written, even though the
			// enum name is all capitals.
			case ParticleSystems.PRT_IMP_SMOKE_LOOP:
				returnValue = "PRT_Imp_Smoke_loop";
				break;
			case ParticleSystems.PRT_IMP_POPSICLESPLINTERS:
				returnValue = "PRT_Imp_PopsicleSplinters";
				break;
			case ParticleSystems.PRT_DIR_CLAYSPRAY:
				returnValue = "PRT_Dir_ClaySpray";
				break;
			case ParticleSystems.PRT_DIR_CONFETTISHOT_GUN:
				returnValue = "PRT_Dir_ConfettiShot_Gun";
				break;
			// The JOG group maps to "PRT_Jog_", matching the mixed-case pattern used for the other
			// groups.
			case ParticleSystems.PRT_JOG_COLLISIONEFFECT:
				returnValue = "PRT_Jog_CollisionEffect";
				break;
			case ParticleSystems.PRT_DIR_SMOKE_SMALL_SHORT:
				returnValue = "PRT_Dir_Smoke_Small_Short";
				break;
			case ParticleSystems.PRT_JOG_GENERICWHITEPUFF_A:
				returnValue = "PRT_Jog_GenericWhitePuff_A";
				break;
			case ParticleSystems.PRT_OMNI_COINSPAWN:
				returnValue = "PRT_Omni_CoinSpawn";
				break;
			case ParticleSystems.PRT_DIR_LIQUIDSPLASH:
				returnValue = "PRT_Dir_LiquidSplash";
				break;
			case ParticleSystems.PRT_VOL_NASTYFLIES:
				returnValue = "PRT_Vol_NastyFlies";
				break;
			case ParticleSystems.PRT_IMP_WHITEPUFF_LARGE:
				returnValue = "PRT_Imp_WhitePuff_Large";
				break;
			case ParticleSystems.PRT_DIR_MESH_FLAME_NITRO:
				returnValue = "PRT_Dir_Mesh_Flame_Nitro";
				break;
			case ParticleSystems.PRT_IMP_VIALBREAK:
				returnValue = "PRT_Imp_VialBreak";
				break;
			case ParticleSystems.PRT_IMP_SHOCKWAVE_A:
				returnValue = "PRT_Imp_Shockwave_A";
				break;
			case ParticleSystems.PRT_IMP_SHOCKWAVE_HEAVY:
				returnValue = "PRT_Imp_Shockwave_Heavy";
				break;
			case ParticleSystems.PRT_IMP_SHOCKWAVE_POWER:
				returnValue = "PRT_Imp_Shockwave_Power";
				break;
			case ParticleSystems.PRT_IMP_MINE:
				returnValue = "PRT_Imp_Mine";
				break;
			case ParticleSystems.PRT_BALL_EXPLODE:
				returnValue = "PRT_Ball_Explode";
				break;
			case ParticleSystems.PRT_IMP_EDGEEXPLOSION:
				returnValue = "PRT_Imp_EdgeExplosion";
				break;
			case ParticleSystems.PRT_VOL_ELECTRICARCS:
				returnValue = "PRT_Vol_ElectricArcs";
				break;
			case ParticleSystems.PRT_DIR_CHESTNUT_STUN:
				returnValue = "PRT_Dir_Chestnut_Stun";
				break;
			case ParticleSystems.PRT_IMP_EXHAUST:
				returnValue = "PRT_Imp_Exhaust";
				break;
			case ParticleSystems.PRT_DIR_SMOKE_OLD_THRUSTER:
				returnValue = "PRT_Dir_Smoke_Old_Thruster";
				break;
			case ParticleSystems.PRT_OMNI_WHITESPACESKIDDING:
				returnValue = "PRT_Omni_WhiteSpaceSkidding";
				break;
			case ParticleSystems.PRT_IMP_DENSEPOOF_SMALL:
				returnValue = "PRT_Imp_DensePoof_Small";
				break;
			case ParticleSystems.PRT_IMP_EDGEEXPLOSIONSNAPPY:
				returnValue = "PRT_Imp_EdgeExplosionSnappy";
				break;
			case ParticleSystems.PRT_IMP_DONUTSPRINGLES_SMALL:
				returnValue = "PRT_Imp_DonutSpringles_Small";
				break;
			case ParticleSystems.PRT_IMP_DONUTSPRINGLES_BIG:
				returnValue = "PRT_Imp_DonutSpringles_Big";
				break;
			case ParticleSystems.PRT_IMP_LAZERHIT:
				returnValue = "PRT_Imp_LazerHit";
				break;
			case ParticleSystems.PRT_OMNI_HOTSAUCE:
				returnValue = "PRT_Omni_HotSauce";
				break;
			case ParticleSystems.PRT_FREEZERAY:
				returnValue = "PRT_FreezeRay";
				break;
			case ParticleSystems.PRT_IMP_BOOMBLAST:
				returnValue = "PRT_Imp_BoomBlast";
				break;
			// The three levels are separate cases. The digit stays at the end, giving
			// PRT_Imp_LockBombLevel1 to PRT_Imp_LockBombLevel3.
			case ParticleSystems.PRT_IMP_LOCKBOMBLEVEL1:
				returnValue = "PRT_Imp_LockBombLevel1";
				break;
			case ParticleSystems.PRT_IMP_LOCKBOMBLEVEL2:
				returnValue = "PRT_Imp_LockBombLevel2";
				break;
			case ParticleSystems.PRT_IMP_LOCKBOMBLEVEL3:
				returnValue = "PRT_Imp_LockBombLevel3";
				break;
			case ParticleSystems.PRT_IMP_LEAFPUFF:
				returnValue = "PRT_Imp_LeafPuff";
				break;
			case ParticleSystems.PRT_IMP_DONUTPICKUP:
				returnValue = "PRT_Imp_DonutPickup";
				break;
			case ParticleSystems.PRT_IMP_ICE_SMALL:
				returnValue = "PRT_Imp_Ice_Small";
				break;
			case ParticleSystems.PRT_VOL_ICECUBE_MELTING:
				returnValue = "PRT_Vol_IceCube_Melting";
				break;
			// Here the underscores are kept, giving PRT_Dir_Freeze_Ray_Shot, while PRT_FREEZERAY
			// returns PRT_FreezeRay with none. Where underscores fall in the result follows each
			// enum name, not a shared rule.
			case ParticleSystems.PRT_DIR_FREEZE_RAY_SHOT:
				returnValue = "PRT_Dir_Freeze_Ray_Shot";
				break;
			case ParticleSystems.PRT_OMNI_EXPLOSION_TOONY_LARGE:
				returnValue = "PRT_Omni_Explosion_Toony_Large";
				break;
			case ParticleSystems.PRT_OMNI_ICECUBE_BREAK:
				returnValue = "PRT_Omni_IceCube_Break";
				break;
			case ParticleSystems.PRT_IMP_EARTHQUAKE:
				returnValue = "PRT_Imp_Earthquake";
				break;
			case ParticleSystems.PRT_DIR_SMOKETRAIL_LARGE:
				returnValue = "PRT_Dir_SmokeTrail_Large";
				break;
			case ParticleSystems.PRT_DIR_SMOKE_JET_FINAL:
				returnValue = "PRT_Dir_Smoke_Jet_Final";
				break;
			// Returns PRT_Omni_JetPack_Hover, with a capital P inside JETPACK that the
			// all-capitals enum name cannot show.
			case ParticleSystems.PRT_OMNI_JETPACK_HOVER:
				returnValue = "PRT_Omni_JetPack_Hover";
				break;
			case ParticleSystems.PRT_IMP_INVISIBLEWALLHIT:
				returnValue = "PRT_Imp_InvisibleWallHit";
				break;
		}

        // Returns the mapped name, or null. ParticleHelper passes this value on as PlayConfig.Name
        // without checking it.
        return returnValue;
    }
}
