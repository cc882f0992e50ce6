/*
 * Turns a Sounds value into the name of its audio clip using one switch that holds a case for
 * every member it knows. The lookup keeps no state: each call assigns at most one string and
 * returns it, and a value with no case gives null. In every case the string keeps the member's
 * letters and underscores unchanged and differs only in which letters are capitals, as in
 * BIKE_HIT_TREE giving "BIKE_Hit_Tree". The table exists to record those capitals, which follow a
 * different convention from group to group.
 */
using UnityEngine;

public partial class AudioList
{
    /// <summary>
    /// Maps a Sounds value to the clip name string stored for it. The mapping is written out case
    /// by case because many strings are not spelled like their enum member. For example,
    /// Sounds.AUCTION_MUSIC maps to "Auction_Music" and Sounds.BIKE_AMBIENT maps to "BIKE_Ambient".
    /// Building the name with s.ToString() would therefore give the wrong text for most entries.
    /// Only the voice-line groups, such as the *_FOX_* and *_INS_* entries, happen to match their
    /// member names letter for letter.
    /// </summary>
    public static string Get(Sounds s)
    {
        // Starts as null and stays null for any value with no case below. That includes an integer
        // cast to Sounds that matches no member, and any member added to the enum without a case
        // here. Callers get null back rather than an exception, so they must handle a null result.
        string name = null;
        // The switch has no default branch. Adding a member to Sounds compiles without any warning
        // even if no case is added here, and the lookup then silently yields null for that member.
        switch (s)
        {
            // Auction group. The fox voice lines keep the full upper-case member name as their
            // clip name, while the music entry further down uses mixed case.
            case Sounds.AUCTION_FOX_DEFUSEKIT: name = "AUCTION_FOX_DEFUSEKIT"; break;
            // Every case assigns a value and then breaks, so exactly one assignment runs per call,
            // and C# rejects any non-empty case that would fall through. The order of cases has no
            // effect on the result, because matching is done on the enum's value.
            case Sounds.AUCTION_FOX_ELECTROHAT: name = "AUCTION_FOX_ELECTROHAT"; break;
            case Sounds.AUCTION_FOX_GOALKEEPER: name = "AUCTION_FOX_GOALKEEPER"; break;
            case Sounds.AUCTION_FOX_HOVERCHAIR: name = "AUCTION_FOX_HOVERCHAIR"; break;
            // If two Sounds members ever shared one underlying value, giving both of them a case
            // here would be a compile error for duplicate case labels.
            case Sounds.AUCTION_FOX_INTRO: name = "AUCTION_FOX_INTRO"; break;
            case Sounds.AUCTION_FOX_ITEMS_CHAIR: name = "AUCTION_FOX_ITEMS_CHAIR"; break;
            case Sounds.AUCTION_FOX_ITEMS_CHU: name = "AUCTION_FOX_ITEMS_CHU"; break;
            case Sounds.AUCTION_FOX_ITEMS_HEAVY: name = "AUCTION_FOX_ITEMS_HEAVY"; break;
            case Sounds.AUCTION_FOX_ITEMS_KINGS: name = "AUCTION_FOX_ITEMS_KINGS"; break;
            case Sounds.AUCTION_FOX_ITEMS_PSYCHO: name = "AUCTION_FOX_ITEMS_PSYCHO"; break;
            case Sounds.AUCTION_FOX_OUTRO: name = "AUCTION_FOX_OUTRO"; break;
            case Sounds.AUCTION_FOX_POINTYHAT: name = "AUCTION_FOX_POINTYHAT"; break;
            case Sounds.AUCTION_FOX_POWERSTOMP: name = "AUCTION_FOX_POWERSTOMP"; break;
            case Sounds.AUCTION_FOX_SPRINGCHAIR: name = "AUCTION_FOX_SPRINGCHAIR"; break;
            case Sounds.AUCTION_FOX_SUPERPARACHUTE: name = "AUCTION_FOX_SUPERPARACHUTE"; break;
            case Sounds.AUCTION_FOX_TURBOCYCLE: name = "AUCTION_FOX_TURBOCYCLE"; break;
            // TWODOUNUTS is copied into the string exactly as it stands, so the member and the
            // string must be kept in step letter for letter when either one is edited.
            case Sounds.AUCTION_FOX_TWODOUNUTS: name = "AUCTION_FOX_TWODOUNUTS"; break;
            // This case sits out of alphabetical order after the other fox lines. A new case can
            // go anywhere in the switch; keeping it next to its group only helps readers find it.
            case Sounds.AUCTION_FOX_COINMAGNET: name = "AUCTION_FOX_COINMAGNET"; break;
            // Instruction lines (INS) for the auction. These also keep the upper-case member name
            // unchanged.
            case Sounds.AUCTION_INS_CROWN_HOWTOWIN: name = "AUCTION_INS_CROWN_HOWTOWIN"; break;
            // Example of an identity mapping: Get(Sounds.AUCTION_INS_HOWTOWIN_B) lands here and
            // returns the same text that s.ToString() would give. The B variant is its own member
            // with its own string and is not derived from the plain HOWTOWIN case.
            case Sounds.AUCTION_INS_HOWTOWIN_B: name = "AUCTION_INS_HOWTOWIN_B"; break;
            case Sounds.AUCTION_INS_HOWTOWIN: name = "AUCTION_INS_HOWTOWIN"; break;
            case Sounds.AUCTION_INS_PLACE_BID: name = "AUCTION_INS_PLACE_BID"; break;
            // This is the first entry in the group whose string differs from its member name. Only
            // the leading word is upper case, so the clip name must be kept exactly as written.
            case Sounds.AUCTION_MUSIC: name = "Auction_Music"; break;
            // AUCTIONBC is a separate prefix from AUCTION. These entries are not covered by the
            // AUCTION cases above, and each needs its own case.
            case Sounds.AUCTIONBC_FOX_IDLE: name = "AUCTIONBC_FOX_IDLE"; break;
            case Sounds.AUCTIONBC_FOX_INTRO: name = "AUCTIONBC_FOX_INTRO"; break;
            // INTRO and INTRO2 are two members with two separate strings, and the lookup never
            // chooses between them; it returns only the one it was asked for.
            case Sounds.AUCTIONBC_FOX_INTRO2: name = "AUCTIONBC_FOX_INTRO2"; break;
            case Sounds.AUCTIONBC_FOX_ITEMS: name = "AUCTIONBC_FOX_ITEMS"; break;
            // Bike group. Sound effects here use an upper-case prefix followed by mixed-case
            // words, while the FOX and INS voice lines stay fully upper case. A new bike entry
            // should follow whichever pattern its clip actually uses.
            case Sounds.BIKE_AMBIENT: name = "BIKE_Ambient"; break;
            // Trace of the effect pattern: the prefix BIKE stays upper case, and BANANA and DROP
            // each keep only their first capital, with the member's underscores kept between them,
            // giving "BIKE_Banana_Drop".
            case Sounds.BIKE_BANANA_DROP: name = "BIKE_Banana_Drop"; break;
            case Sounds.BIKE_BANANA_READY: name = "BIKE_Banana_Ready"; break;
            case Sounds.BIKE_DRAFT_TRAIL: name = "BIKE_Draft_Trail"; break;
            case Sounds.BIKE_FOX_INTERRUPT: name = "BIKE_FOX_INTERRUPT"; break;
            case Sounds.BIKE_FOX_INTRO: name = "BIKE_FOX_INTRO"; break;
            case Sounds.BIKE_HIT_OBJECT: name = "BIKE_Hit_Object"; break;
            case Sounds.BIKE_HIT_TREE: name = "BIKE_Hit_Tree"; break;
            case Sounds.BIKE_INS_DRIVEFAST: name = "BIKE_INS_DRIVEFAST"; break;
            case Sounds.BIKE_INS_HOWTOWIN: name = "BIKE_INS_HOWTOWIN"; break;
            case Sounds.BIKE_INS_RELEASE: name = "BIKE_INS_RELEASE"; break;
            case Sounds.BIKE_INS_TRYAGAIN: name = "BIKE_INS_TRYAGAIN"; break;
            // Music names are not uniform across groups. Here the prefix stays upper case
            // ("BIKE_Music"), while the auction music uses "Auction_Music", so no single rule
            // produces both.
            case Sounds.BIKE_MUSIC: name = "BIKE_Music"; break;
            // The string joins its words with no underscores ("PressButtonDrive"), unlike the enum
            // member, which has none to split on either. Only the casing differs here.
            case Sounds.BIKE_PRESSBUTTONDRIVE: name = "BIKE_PressButtonDrive"; break;
            // Three words after the prefix, each capitalised and still separated by the member's
            // underscores: "Start_Line_Celebration".
            case Sounds.BIKE_START_LINE_CELEBRATION: name = "BIKE_Start_Line_Celebration"; break;
            // The member is BOMB_INS_BUTTON_B but the music entry on the next line uses the prefix
            // BOMBS. The two prefixes are distinct and both are kept as they stand.
            case Sounds.BOMB_INS_BUTTON_B: name = "BOMB_INS_BUTTON_B"; break;
            case Sounds.BOMBS_MUSIC: name = "BOMBS_Music"; break;
            // Bouncy group. It mixes mixed-case effect names with upper-case FOX and INS voice
            // lines.
            case Sounds.BOUNCY_AMBIENT: name = "BOUNCY_Ambient"; break;
            case Sounds.BOUNCY_BALL_DEFLATES: name = "BOUNCY_Ball_Deflates"; break;
            case Sounds.BOUNCY_BALL_POP: name = "BOUNCY_Ball_Pop"; break;
            case Sounds.BOUNCY_BOUNCE_GROUND: name = "BOUNCY_Bounce_Ground"; break;
            case Sounds.BOUNCY_BOUNCE_PLAYER: name = "BOUNCY_Bounce_Player"; break;
            // Where the member runs words together, the string marks the word break only with a
            // capital: CLAWOPENS becomes "ClawOpens", not "Claw_Opens". The member itself gives no
            // hint of where the break falls.
            case Sounds.BOUNCY_CLAWOPENS: name = "BOUNCY_ClawOpens"; break;
            case Sounds.BOUNCY_FOX_INTERRUPT: name = "BOUNCY_FOX_INTERRUPT"; break;
            case Sounds.BOUNCY_FOX_INTRO: name = "BOUNCY_FOX_INTRO"; break;
            case Sounds.BOUNCY_INS_BREAK: name = "BOUNCY_INS_BREAK"; break;
            case Sounds.BOUNCY_INS_DROP: name = "BOUNCY_INS_DROP"; break;
            case Sounds.BOUNCY_INS_HOWTOWIN: name = "BOUNCY_INS_HOWTOWIN"; break;
            case Sounds.BOUNCY_INS_STUN: name = "BOUNCY_INS_STUN"; break;
            case Sounds.BOUNCY_MISSILE_FOLLOWS: name = "BOUNCY_Missile_Follows"; break;
            case Sounds.BOUNCY_MISSILE_SPAWNED: name = "BOUNCY_Missile_Spawned"; break;
            case Sounds.BOUNCY_MUSIC: name = "BOUNCY_Music"; break;
            // BOUNCY_STUNNED is an effect with the string "BOUNCY_Stunned", while BOUNCY_INS_STUN
            // above is an instruction line that stays upper case. The similar words belong to two
            // unrelated entries.
            case Sounds.BOUNCY_STUNNED: name = "BOUNCY_Stunned"; break;
            case Sounds.BOUNCY_WOOD_CRACKS: name = "BOUNCY_Wood_Cracks"; break;
            case Sounds.BOUNCY_WOOD_DESTROY: name = "BOUNCY_Wood_Destroy"; break;
            // Chair group. The next two strings begin with "Chair_" in mixed case, while the other
            // chair entries begin with "CHAIR_". The prefix casing is not uniform within this
            // group.
            case Sounds.CHAIR_AMBIENT: name = "CHAIR_Ambient"; break;
            // The two spellings differ only in case, and C# string equality is case-sensitive, so
            // "Chair_ChairDrag" and "CHAIR_ChairDrag" are different strings to any == comparison.
            case Sounds.CHAIR_CHAIRDRAG: name = "Chair_ChairDrag"; break;
            case Sounds.CHAIR_CHAIRHOVER: name = "Chair_ChairHover"; break;
            case Sounds.CHAIR_FOX_INTERRUPT: name = "CHAIR_FOX_INTERRUPT"; break;
            case Sounds.CHAIR_FOX_INTRO: name = "CHAIR_FOX_INTRO"; break;
            case Sounds.CHAIR_INS_HOWTOWIN: name = "CHAIR_INS_HOWTOWIN"; break;
            case Sounds.CHAIR_INS_JUMP_BUTTON: name = "CHAIR_INS_JUMP_BUTTON"; break;
            case Sounds.CHAIR_INS_ROUND: name = "CHAIR_INS_ROUND"; break;
            case Sounds.CHAIR_INS_SHOOT: name = "CHAIR_INS_SHOOT"; break;
            case Sounds.CHAIR_INS_SPRING: name = "CHAIR_INS_SPRING"; break;
            // Back to the upper-case prefix: "CHAIR_Music" matches "BIKE_Music" and "BOUNCY_Music"
            // rather than the two "Chair_" entries above.
            case Sounds.CHAIR_MUSIC: name = "CHAIR_Music"; break;
            // CHS entries are per-character lines. Each character repeats the same twenty actions
            // in the same alphabetical order, and the strings follow the pattern "CHS_" +
            // Character + "_" + Action in mixed case. For example, CHS_BABOON_HEAVYLIFT maps to
            // "CHS_Baboon_HeavyLift". Adding a character means adding all twenty cases to keep the
            // sets parallel.
            case Sounds.CHS_BABOON_CELEBRATE: name = "CHS_Baboon_Celebrate"; break;
            // Thirteen character blocks of twenty actions give 260 CHS cases in all. A case
            // missing anywhere returns null for that one character and action only.
            case Sounds.CHS_BABOON_COLLABORATE: name = "CHS_Baboon_Collaborate"; break;
            // Each word inside a run-together action gets its own capital: COLLISIONELIMINATION
            // becomes "CollisionElimination".
            case Sounds.CHS_BABOON_COLLISIONELIMINATION: name = "CHS_Baboon_CollisionElimination"; break;
            case Sounds.CHS_BABOON_DASHDOWNNINJA: name = "CHS_Baboon_DashDownNinja"; break;
            // Here the string reads "Endgame" with a lower-case g, not "EndGame", so this capital
            // has to be copied as it is rather than inferred.
            case Sounds.CHS_BABOON_ENDGAMECELEBRATION: name = "CHS_Baboon_EndgameCelebration"; break;
            case Sounds.CHS_BABOON_EVILGRIN: name = "CHS_Baboon_EvilGrin"; break;
            case Sounds.CHS_BABOON_EXCITED: name = "CHS_Baboon_Excited"; break;
            case Sounds.CHS_BABOON_EXPLODEDELIMINATION: name = "CHS_Baboon_ExplodedElimination"; break;
            // Three actions end in "Elimination": Collision, Exploded and Fall. Each keeps
            // Elimination as its own capitalised word.
            case Sounds.CHS_BABOON_FALLELIMINATION: name = "CHS_Baboon_FallElimination"; break;
            case Sounds.CHS_BABOON_GREATJUMP: name = "CHS_Baboon_GreatJump"; break;
            // HEAVYLIFT becomes "HeavyLift", with two capitals for two words.
            case Sounds.CHS_BABOON_HEAVYLIFT: name = "CHS_Baboon_HeavyLift"; break;
            case Sounds.CHS_BABOON_HURT: name = "CHS_Baboon_Hurt"; break;
            case Sounds.CHS_BABOON_JUMP: name = "CHS_Baboon_Jump"; break;
            case Sounds.CHS_BABOON_MOONSHINED: name = "CHS_Baboon_Moonshined"; break;
            // MOONSHINED and MOONSHINEDRINK share their first letters, but the strings split
            // differently: "Moonshined" is one word, while "MoonshineDrink" carries a second
            // capital at D.
            case Sounds.CHS_BABOON_MOONSHINEDRINK: name = "CHS_Baboon_MoonshineDrink"; break;
            case Sounds.CHS_BABOON_OVERTAKING: name = "CHS_Baboon_Overtaking"; break;
            // The string is "PickupCoin" with a lower-case u, while LOCK_BOMB_PICKUP further down
            // gives "LOCK_Bomb_PickUp". The same member word is capitalised differently in the two
            // groups.
            case Sounds.CHS_BABOON_PICKUPCOIN: name = "CHS_Baboon_PickupCoin"; break;
            // "PlayerCollision" and "CollisionElimination" share the word Collision but are
            // separate actions with separate strings.
            case Sounds.CHS_BABOON_PLAYERCOLLISION: name = "CHS_Baboon_PlayerCollision"; break;
            case Sounds.CHS_BABOON_SCAREDFALL: name = "CHS_Baboon_ScaredFall"; break;
            case Sounds.CHS_BABOON_SURPRISED: name = "CHS_Baboon_Surprised"; break;
            case Sounds.CHS_BABOON_THINKING: name = "CHS_Baboon_Thinking"; break;
            // Same twenty-action block as the baboon entries, spelled with "Chicken".
            case Sounds.CHS_CHICKEN_CELEBRATE: name = "CHS_Chicken_Celebrate"; break;
            case Sounds.CHS_CHICKEN_COLLABORATE: name = "CHS_Chicken_Collaborate"; break;
            case Sounds.CHS_CHICKEN_COLLISIONELIMINATION: name = "CHS_Chicken_CollisionElimination"; break;
            case Sounds.CHS_CHICKEN_DASHDOWNNINJA: name = "CHS_Chicken_DashDownNinja"; break;
            // The character word keeps only its first letter capital, so CHICKEN becomes
            // "Chicken". Only the action part needs its capitals looked up.
            case Sounds.CHS_CHICKEN_ENDGAMECELEBRATION: name = "CHS_Chicken_EndgameCelebration"; break;
            case Sounds.CHS_CHICKEN_EVILGRIN: name = "CHS_Chicken_EvilGrin"; break;
            case Sounds.CHS_CHICKEN_EXCITED: name = "CHS_Chicken_Excited"; break;
            case Sounds.CHS_CHICKEN_EXPLODEDELIMINATION: name = "CHS_Chicken_ExplodedElimination"; break;
            case Sounds.CHS_CHICKEN_FALLELIMINATION: name = "CHS_Chicken_FallElimination"; break;
            case Sounds.CHS_CHICKEN_GREATJUMP: name = "CHS_Chicken_GreatJump"; break;
            case Sounds.CHS_CHICKEN_HEAVYLIFT: name = "CHS_Chicken_HeavyLift"; break;
            case Sounds.CHS_CHICKEN_HURT: name = "CHS_Chicken_Hurt"; break;
            case Sounds.CHS_CHICKEN_JUMP: name = "CHS_Chicken_Jump"; break;
            case Sounds.CHS_CHICKEN_MOONSHINED: name = "CHS_Chicken_Moonshined"; break;
            case Sounds.CHS_CHICKEN_MOONSHINEDRINK: name = "CHS_Chicken_MoonshineDrink"; break;
            case Sounds.CHS_CHICKEN_OVERTAKING: name = "CHS_Chicken_Overtaking"; break;
            case Sounds.CHS_CHICKEN_PICKUPCOIN: name = "CHS_Chicken_PickupCoin"; break;
            case Sounds.CHS_CHICKEN_PLAYERCOLLISION: name = "CHS_Chicken_PlayerCollision"; break;
            case Sounds.CHS_CHICKEN_SCAREDFALL: name = "CHS_Chicken_ScaredFall"; break;
            case Sounds.CHS_CHICKEN_SURPRISED: name = "CHS_Chicken_Surprised"; break;
            case Sounds.CHS_CHICKEN_THINKING: name = "CHS_Chicken_Thinking"; break;
            // Same twenty-action block, spelled with "Cow".
            case Sounds.CHS_COW_CELEBRATE: name = "CHS_Cow_Celebrate"; break;
            case Sounds.CHS_COW_COLLABORATE: name = "CHS_Cow_Collaborate"; break;
            case Sounds.CHS_COW_COLLISIONELIMINATION: name = "CHS_Cow_CollisionElimination"; break;
            case Sounds.CHS_COW_DASHDOWNNINJA: name = "CHS_Cow_DashDownNinja"; break;
            case Sounds.CHS_COW_ENDGAMECELEBRATION: name = "CHS_Cow_EndgameCelebration"; break;
            case Sounds.CHS_COW_EVILGRIN: name = "CHS_Cow_EvilGrin"; break;
            case Sounds.CHS_COW_EXCITED: name = "CHS_Cow_Excited"; break;
            // Full trace: "CHS_" is kept as is, COW becomes "Cow", and EXPLODEDELIMINATION becomes
            // "ExplodedElimination"; joined by the member's underscores, they give
            // "CHS_Cow_ExplodedElimination".
            case Sounds.CHS_COW_EXPLODEDELIMINATION: name = "CHS_Cow_ExplodedElimination"; break;
            case Sounds.CHS_COW_FALLELIMINATION: name = "CHS_Cow_FallElimination"; break;
            case Sounds.CHS_COW_GREATJUMP: name = "CHS_Cow_GreatJump"; break;
            case Sounds.CHS_COW_HEAVYLIFT: name = "CHS_Cow_HeavyLift"; break;
            case Sounds.CHS_COW_HURT: name = "CHS_Cow_Hurt"; break;
            case Sounds.CHS_COW_JUMP: name = "CHS_Cow_Jump"; break;
            case Sounds.CHS_COW_MOONSHINED: name = "CHS_Cow_Moonshined"; break;
            case Sounds.CHS_COW_MOONSHINEDRINK: name = "CHS_Cow_MoonshineDrink"; break;
            case Sounds.CHS_COW_OVERTAKING: name = "CHS_Cow_Overtaking"; break;
            case Sounds.CHS_COW_PICKUPCOIN: name = "CHS_Cow_PickupCoin"; break;
            case Sounds.CHS_COW_PLAYERCOLLISION: name = "CHS_Cow_PlayerCollision"; break;
            case Sounds.CHS_COW_SCAREDFALL: name = "CHS_Cow_ScaredFall"; break;
            case Sounds.CHS_COW_SURPRISED: name = "CHS_Cow_Surprised"; break;
            case Sounds.CHS_COW_THINKING: name = "CHS_Cow_Thinking"; break;
            // Same twenty-action block, spelled with "Crocodile".
            case Sounds.CHS_CROCODILE_CELEBRATE: name = "CHS_Crocodile_Celebrate"; break;
            case Sounds.CHS_CROCODILE_COLLABORATE: name = "CHS_Crocodile_Collaborate"; break;
            case Sounds.CHS_CROCODILE_COLLISIONELIMINATION: name = "CHS_Crocodile_CollisionElimination"; break;
            // DASHDOWNNINJA splits into three capitalised words, "DashDownNinja", and nothing in
            // the member text alone shows where those breaks fall.
            case Sounds.CHS_CROCODILE_DASHDOWNNINJA: name = "CHS_Crocodile_DashDownNinja"; break;
            case Sounds.CHS_CROCODILE_ENDGAMECELEBRATION: name = "CHS_Crocodile_EndgameCelebration"; break;
            case Sounds.CHS_CROCODILE_EVILGRIN: name = "CHS_Crocodile_EvilGrin"; break;
            case Sounds.CHS_CROCODILE_EXCITED: name = "CHS_Crocodile_Excited"; break;
            case Sounds.CHS_CROCODILE_EXPLODEDELIMINATION: name = "CHS_Crocodile_ExplodedElimination"; break;
            case Sounds.CHS_CROCODILE_FALLELIMINATION: name = "CHS_Crocodile_FallElimination"; break;
            case Sounds.CHS_CROCODILE_GREATJUMP: name = "CHS_Crocodile_GreatJump"; break;
            case Sounds.CHS_CROCODILE_HEAVYLIFT: name = "CHS_Crocodile_HeavyLift"; break;
            case Sounds.CHS_CROCODILE_HURT: name = "CHS_Crocodile_Hurt"; break;
            case Sounds.CHS_CROCODILE_JUMP: name = "CHS_Crocodile_Jump"; break;
            case Sounds.CHS_CROCODILE_MOONSHINED: name = "CHS_Crocodile_Moonshined"; break;
            case Sounds.CHS_CROCODILE_MOONSHINEDRINK: name = "CHS_Crocodile_MoonshineDrink"; break;
            case Sounds.CHS_CROCODILE_OVERTAKING: name = "CHS_Crocodile_Overtaking"; break;
            case Sounds.CHS_CROCODILE_PICKUPCOIN: name = "CHS_Crocodile_PickupCoin"; break;
            case Sounds.CHS_CROCODILE_PLAYERCOLLISION: name = "CHS_Crocodile_PlayerCollision"; break;
            case Sounds.CHS_CROCODILE_SCAREDFALL: name = "CHS_Crocodile_ScaredFall"; break;
            case Sounds.CHS_CROCODILE_SURPRISED: name = "CHS_Crocodile_Surprised"; break;
            case Sounds.CHS_CROCODILE_THINKING: name = "CHS_Crocodile_Thinking"; break;
            // Same twenty-action block, spelled with "Dummy".
            case Sounds.CHS_DUMMY_CELEBRATE: name = "CHS_Dummy_Celebrate"; break;
            // DUMMY is a character in these cases, but it also appears in RESULT_FOX_FAV_DUMMY and
            // WALK_FOX_INTRO_DUMMY. Those are separate members whose strings stay fully upper
            // case.
            case Sounds.CHS_DUMMY_COLLABORATE: name = "CHS_Dummy_Collaborate"; break;
            case Sounds.CHS_DUMMY_COLLISIONELIMINATION: name = "CHS_Dummy_CollisionElimination"; break;
            case Sounds.CHS_DUMMY_DASHDOWNNINJA: name = "CHS_Dummy_DashDownNinja"; break;
            case Sounds.CHS_DUMMY_ENDGAMECELEBRATION: name = "CHS_Dummy_EndgameCelebration"; break;
            case Sounds.CHS_DUMMY_EVILGRIN: name = "CHS_Dummy_EvilGrin"; break;
            case Sounds.CHS_DUMMY_EXCITED: name = "CHS_Dummy_Excited"; break;
            case Sounds.CHS_DUMMY_EXPLODEDELIMINATION: name = "CHS_Dummy_ExplodedElimination"; break;
            case Sounds.CHS_DUMMY_FALLELIMINATION: name = "CHS_Dummy_FallElimination"; break;
            case Sounds.CHS_DUMMY_GREATJUMP: name = "CHS_Dummy_GreatJump"; break;
            case Sounds.CHS_DUMMY_HEAVYLIFT: name = "CHS_Dummy_HeavyLift"; break;
            case Sounds.CHS_DUMMY_HURT: name = "CHS_Dummy_Hurt"; break;
            case Sounds.CHS_DUMMY_JUMP: name = "CHS_Dummy_Jump"; break;
            case Sounds.CHS_DUMMY_MOONSHINED: name = "CHS_Dummy_Moonshined"; break;
            case Sounds.CHS_DUMMY_MOONSHINEDRINK: name = "CHS_Dummy_MoonshineDrink"; break;
            case Sounds.CHS_DUMMY_OVERTAKING: name = "CHS_Dummy_Overtaking"; break;
            case Sounds.CHS_DUMMY_PICKUPCOIN: name = "CHS_Dummy_PickupCoin"; break;
            case Sounds.CHS_DUMMY_PLAYERCOLLISION: name = "CHS_Dummy_PlayerCollision"; break;
            case Sounds.CHS_DUMMY_SCAREDFALL: name = "CHS_Dummy_ScaredFall"; break;
            case Sounds.CHS_DUMMY_SURPRISED: name = "CHS_Dummy_Surprised"; break;
            case Sounds.CHS_DUMMY_THINKING: name = "CHS_Dummy_Thinking"; break;
            // Same twenty-action block, spelled with "Elephant".
            case Sounds.CHS_ELEPHANT_CELEBRATE: name = "CHS_Elephant_Celebrate"; break;
            // COLLABORATE and CELEBRATE are single words, so each stays one capitalised word,
            // "Collaborate" and "Celebrate".
            case Sounds.CHS_ELEPHANT_COLLABORATE: name = "CHS_Elephant_Collaborate"; break;
            case Sounds.CHS_ELEPHANT_COLLISIONELIMINATION: name = "CHS_Elephant_CollisionElimination"; break;
            case Sounds.CHS_ELEPHANT_DASHDOWNNINJA: name = "CHS_Elephant_DashDownNinja"; break;
            case Sounds.CHS_ELEPHANT_ENDGAMECELEBRATION: name = "CHS_Elephant_EndgameCelebration"; break;
            case Sounds.CHS_ELEPHANT_EVILGRIN: name = "CHS_Elephant_EvilGrin"; break;
            case Sounds.CHS_ELEPHANT_EXCITED: name = "CHS_Elephant_Excited"; break;
            case Sounds.CHS_ELEPHANT_EXPLODEDELIMINATION: name = "CHS_Elephant_ExplodedElimination"; break;
            case Sounds.CHS_ELEPHANT_FALLELIMINATION: name = "CHS_Elephant_FallElimination"; break;
            case Sounds.CHS_ELEPHANT_GREATJUMP: name = "CHS_Elephant_GreatJump"; break;
            case Sounds.CHS_ELEPHANT_HEAVYLIFT: name = "CHS_Elephant_HeavyLift"; break;
            case Sounds.CHS_ELEPHANT_HURT: name = "CHS_Elephant_Hurt"; break;
            case Sounds.CHS_ELEPHANT_JUMP: name = "CHS_Elephant_Jump"; break;
            case Sounds.CHS_ELEPHANT_MOONSHINED: name = "CHS_Elephant_Moonshined"; break;
            case Sounds.CHS_ELEPHANT_MOONSHINEDRINK: name = "CHS_Elephant_MoonshineDrink"; break;
            case Sounds.CHS_ELEPHANT_OVERTAKING: name = "CHS_Elephant_Overtaking"; break;
            case Sounds.CHS_ELEPHANT_PICKUPCOIN: name = "CHS_Elephant_PickupCoin"; break;
            case Sounds.CHS_ELEPHANT_PLAYERCOLLISION: name = "CHS_Elephant_PlayerCollision"; break;
            case Sounds.CHS_ELEPHANT_SCAREDFALL: name = "CHS_Elephant_ScaredFall"; break;
            case Sounds.CHS_ELEPHANT_SURPRISED: name = "CHS_Elephant_Surprised"; break;
            case Sounds.CHS_ELEPHANT_THINKING: name = "CHS_Elephant_Thinking"; break;
            // Same twenty-action block, spelled with "Elk".
            case Sounds.CHS_ELK_CELEBRATE: name = "CHS_Elk_Celebrate"; break;
            // ELK is the shortest character word, and it follows the same rule, giving "Elk".
            case Sounds.CHS_ELK_COLLABORATE: name = "CHS_Elk_Collaborate"; break;
            case Sounds.CHS_ELK_COLLISIONELIMINATION: name = "CHS_Elk_CollisionElimination"; break;
            case Sounds.CHS_ELK_DASHDOWNNINJA: name = "CHS_Elk_DashDownNinja"; break;
            case Sounds.CHS_ELK_ENDGAMECELEBRATION: name = "CHS_Elk_EndgameCelebration"; break;
            case Sounds.CHS_ELK_EVILGRIN: name = "CHS_Elk_EvilGrin"; break;
            case Sounds.CHS_ELK_EXCITED: name = "CHS_Elk_Excited"; break;
            case Sounds.CHS_ELK_EXPLODEDELIMINATION: name = "CHS_Elk_ExplodedElimination"; break;
            case Sounds.CHS_ELK_FALLELIMINATION: name = "CHS_Elk_FallElimination"; break;
            case Sounds.CHS_ELK_GREATJUMP: name = "CHS_Elk_GreatJump"; break;
            case Sounds.CHS_ELK_HEAVYLIFT: name = "CHS_Elk_HeavyLift"; break;
            case Sounds.CHS_ELK_HURT: name = "CHS_Elk_Hurt"; break;
            case Sounds.CHS_ELK_JUMP: name = "CHS_Elk_Jump"; break;
            case Sounds.CHS_ELK_MOONSHINED: name = "CHS_Elk_Moonshined"; break;
            case Sounds.CHS_ELK_MOONSHINEDRINK: name = "CHS_Elk_MoonshineDrink"; break;
            case Sounds.CHS_ELK_OVERTAKING: name = "CHS_Elk_Overtaking"; break;
            case Sounds.CHS_ELK_PICKUPCOIN: name = "CHS_Elk_PickupCoin"; break;
            case Sounds.CHS_ELK_PLAYERCOLLISION: name = "CHS_Elk_PlayerCollision"; break;
            case Sounds.CHS_ELK_SCAREDFALL: name = "CHS_Elk_ScaredFall"; break;
            case Sounds.CHS_ELK_SURPRISED: name = "CHS_Elk_Surprised"; break;
            case Sounds.CHS_ELK_THINKING: name = "CHS_Elk_Thinking"; break;
            // Same twenty-action block, spelled with "Giraffe".
            case Sounds.CHS_GIRAFFE_CELEBRATE: name = "CHS_Giraffe_Celebrate"; break;
            case Sounds.CHS_GIRAFFE_COLLABORATE: name = "CHS_Giraffe_Collaborate"; break;
            case Sounds.CHS_GIRAFFE_COLLISIONELIMINATION: name = "CHS_Giraffe_CollisionElimination"; break;
            case Sounds.CHS_GIRAFFE_DASHDOWNNINJA: name = "CHS_Giraffe_DashDownNinja"; break;
            case Sounds.CHS_GIRAFFE_ENDGAMECELEBRATION: name = "CHS_Giraffe_EndgameCelebration"; break;
            case Sounds.CHS_GIRAFFE_EVILGRIN: name = "CHS_Giraffe_EvilGrin"; break;
            case Sounds.CHS_GIRAFFE_EXCITED: name = "CHS_Giraffe_Excited"; break;
            case Sounds.CHS_GIRAFFE_EXPLODEDELIMINATION: name = "CHS_Giraffe_ExplodedElimination"; break;
            case Sounds.CHS_GIRAFFE_FALLELIMINATION: name = "CHS_Giraffe_FallElimination"; break;
            // "GreatJump" and "Jump" are separate actions, so asking for CHS_GIRAFFE_JUMP never
            // returns the great-jump string.
            case Sounds.CHS_GIRAFFE_GREATJUMP: name = "CHS_Giraffe_GreatJump"; break;
            case Sounds.CHS_GIRAFFE_HEAVYLIFT: name = "CHS_Giraffe_HeavyLift"; break;
            case Sounds.CHS_GIRAFFE_HURT: name = "CHS_Giraffe_Hurt"; break;
            case Sounds.CHS_GIRAFFE_JUMP: name = "CHS_Giraffe_Jump"; break;
            case Sounds.CHS_GIRAFFE_MOONSHINED: name = "CHS_Giraffe_Moonshined"; break;
            case Sounds.CHS_GIRAFFE_MOONSHINEDRINK: name = "CHS_Giraffe_MoonshineDrink"; break;
            case Sounds.CHS_GIRAFFE_OVERTAKING: name = "CHS_Giraffe_Overtaking"; break;
            case Sounds.CHS_GIRAFFE_PICKUPCOIN: name = "CHS_Giraffe_PickupCoin"; break;
            case Sounds.CHS_GIRAFFE_PLAYERCOLLISION: name = "CHS_Giraffe_PlayerCollision"; break;
            case Sounds.CHS_GIRAFFE_SCAREDFALL: name = "CHS_Giraffe_ScaredFall"; break;
            case Sounds.CHS_GIRAFFE_SURPRISED: name = "CHS_Giraffe_Surprised"; break;
            case Sounds.CHS_GIRAFFE_THINKING: name = "CHS_Giraffe_Thinking"; break;
            // Same twenty-action block, spelled with "Horse".
            case Sounds.CHS_HORSE_CELEBRATE: name = "CHS_Horse_Celebrate"; break;
            case Sounds.CHS_HORSE_COLLABORATE: name = "CHS_Horse_Collaborate"; break;
            case Sounds.CHS_HORSE_COLLISIONELIMINATION: name = "CHS_Horse_CollisionElimination"; break;
            case Sounds.CHS_HORSE_DASHDOWNNINJA: name = "CHS_Horse_DashDownNinja"; break;
            case Sounds.CHS_HORSE_ENDGAMECELEBRATION: name = "CHS_Horse_EndgameCelebration"; break;
            case Sounds.CHS_HORSE_EVILGRIN: name = "CHS_Horse_EvilGrin"; break;
            case Sounds.CHS_HORSE_EXCITED: name = "CHS_Horse_Excited"; break;
            case Sounds.CHS_HORSE_EXPLODEDELIMINATION: name = "CHS_Horse_ExplodedElimination"; break;
            case Sounds.CHS_HORSE_FALLELIMINATION: name = "CHS_Horse_FallElimination"; break;
            case Sounds.CHS_HORSE_GREATJUMP: name = "CHS_Horse_GreatJump"; break;
            case Sounds.CHS_HORSE_HEAVYLIFT: name = "CHS_Horse_HeavyLift"; break;
            case Sounds.CHS_HORSE_HURT: name = "CHS_Horse_Hurt"; break;
            case Sounds.CHS_HORSE_JUMP: name = "CHS_Horse_Jump"; break;
            case Sounds.CHS_HORSE_MOONSHINED: name = "CHS_Horse_Moonshined"; break;
            case Sounds.CHS_HORSE_MOONSHINEDRINK: name = "CHS_Horse_MoonshineDrink"; break;
            case Sounds.CHS_HORSE_OVERTAKING: name = "CHS_Horse_Overtaking"; break;
            case Sounds.CHS_HORSE_PICKUPCOIN: name = "CHS_Horse_PickupCoin"; break;
            case Sounds.CHS_HORSE_PLAYERCOLLISION: name = "CHS_Horse_PlayerCollision"; break;
            // SCAREDFALL gives "ScaredFall". It is a different action from FALLELIMINATION, which
            // gives "FallElimination", even though both contain the word fall.
            case Sounds.CHS_HORSE_SCAREDFALL: name = "CHS_Horse_ScaredFall"; break;
            case Sounds.CHS_HORSE_SURPRISED: name = "CHS_Horse_Surprised"; break;
            case Sounds.CHS_HORSE_THINKING: name = "CHS_Horse_Thinking"; break;
            // Same twenty-action block, spelled with "Hound".
            case Sounds.CHS_HOUND_CELEBRATE: name = "CHS_Hound_Celebrate"; break;
            case Sounds.CHS_HOUND_COLLABORATE: name = "CHS_Hound_Collaborate"; break;
            case Sounds.CHS_HOUND_COLLISIONELIMINATION: name = "CHS_Hound_CollisionElimination"; break;
            case Sounds.CHS_HOUND_DASHDOWNNINJA: name = "CHS_Hound_DashDownNinja"; break;
            case Sounds.CHS_HOUND_ENDGAMECELEBRATION: name = "CHS_Hound_EndgameCelebration"; break;
            case Sounds.CHS_HOUND_EVILGRIN: name = "CHS_Hound_EvilGrin"; break;
            case Sounds.CHS_HOUND_EXCITED: name = "CHS_Hound_Excited"; break;
            case Sounds.CHS_HOUND_EXPLODEDELIMINATION: name = "CHS_Hound_ExplodedElimination"; break;
            case Sounds.CHS_HOUND_FALLELIMINATION: name = "CHS_Hound_FallElimination"; break;
            case Sounds.CHS_HOUND_GREATJUMP: name = "CHS_Hound_GreatJump"; break;
            case Sounds.CHS_HOUND_HEAVYLIFT: name = "CHS_Hound_HeavyLift"; break;
            case Sounds.CHS_HOUND_HURT: name = "CHS_Hound_Hurt"; break;
            case Sounds.CHS_HOUND_JUMP: name = "CHS_Hound_Jump"; break;
            case Sounds.CHS_HOUND_MOONSHINED: name = "CHS_Hound_Moonshined"; break;
            case Sounds.CHS_HOUND_MOONSHINEDRINK: name = "CHS_Hound_MoonshineDrink"; break;
            // OVERTAKING is treated as a single word, "Overtaking", with no capital on the t.
            case Sounds.CHS_HOUND_OVERTAKING: name = "CHS_Hound_Overtaking"; break;
            case Sounds.CHS_HOUND_PICKUPCOIN: name = "CHS_Hound_PickupCoin"; break;
            case Sounds.CHS_HOUND_PLAYERCOLLISION: name = "CHS_Hound_PlayerCollision"; break;
            case Sounds.CHS_HOUND_SCAREDFALL: name = "CHS_Hound_ScaredFall"; break;
            case Sounds.CHS_HOUND_SURPRISED: name = "CHS_Hound_Surprised"; break;
            case Sounds.CHS_HOUND_THINKING: name = "CHS_Hound_Thinking"; break;
            // Same twenty-action block, spelled with "Pig".
            case Sounds.CHS_PIG_CELEBRATE: name = "CHS_Pig_Celebrate"; break;
            case Sounds.CHS_PIG_COLLABORATE: name = "CHS_Pig_Collaborate"; break;
            case Sounds.CHS_PIG_COLLISIONELIMINATION: name = "CHS_Pig_CollisionElimination"; break;
            case Sounds.CHS_PIG_DASHDOWNNINJA: name = "CHS_Pig_DashDownNinja"; break;
            case Sounds.CHS_PIG_ENDGAMECELEBRATION: name = "CHS_Pig_EndgameCelebration"; break;
            case Sounds.CHS_PIG_EVILGRIN: name = "CHS_Pig_EvilGrin"; break;
            case Sounds.CHS_PIG_EXCITED: name = "CHS_Pig_Excited"; break;
            case Sounds.CHS_PIG_EXPLODEDELIMINATION: name = "CHS_Pig_ExplodedElimination"; break;
            case Sounds.CHS_PIG_FALLELIMINATION: name = "CHS_Pig_FallElimination"; break;
            case Sounds.CHS_PIG_GREATJUMP: name = "CHS_Pig_GreatJump"; break;
            case Sounds.CHS_PIG_HEAVYLIFT: name = "CHS_Pig_HeavyLift"; break;
            case Sounds.CHS_PIG_HURT: name = "CHS_Pig_Hurt"; break;
            case Sounds.CHS_PIG_JUMP: name = "CHS_Pig_Jump"; break;
            case Sounds.CHS_PIG_MOONSHINED: name = "CHS_Pig_Moonshined"; break;
            case Sounds.CHS_PIG_MOONSHINEDRINK: name = "CHS_Pig_MoonshineDrink"; break;
            case Sounds.CHS_PIG_OVERTAKING: name = "CHS_Pig_Overtaking"; break;
            case Sounds.CHS_PIG_PICKUPCOIN: name = "CHS_Pig_PickupCoin"; break;
            case Sounds.CHS_PIG_PLAYERCOLLISION: name = "CHS_Pig_PlayerCollision"; break;
            case Sounds.CHS_PIG_SCAREDFALL: name = "CHS_Pig_ScaredFall"; break;
            case Sounds.CHS_PIG_SURPRISED: name = "CHS_Pig_Surprised"; break;
            // THINKING is the last action in every block, so a new character block ends with its
            // THINKING case for the blocks to stay parallel.
            case Sounds.CHS_PIG_THINKING: name = "CHS_Pig_Thinking"; break;
            // Same twenty-action block, spelled with "Platypus".
            case Sounds.CHS_PLATYPUS_CELEBRATE: name = "CHS_Platypus_Celebrate"; break;
            case Sounds.CHS_PLATYPUS_COLLABORATE: name = "CHS_Platypus_Collaborate"; break;
            case Sounds.CHS_PLATYPUS_COLLISIONELIMINATION: name = "CHS_Platypus_CollisionElimination"; break;
            case Sounds.CHS_PLATYPUS_DASHDOWNNINJA: name = "CHS_Platypus_DashDownNinja"; break;
            case Sounds.CHS_PLATYPUS_ENDGAMECELEBRATION: name = "CHS_Platypus_EndgameCelebration"; break;
            case Sounds.CHS_PLATYPUS_EVILGRIN: name = "CHS_Platypus_EvilGrin"; break;
            case Sounds.CHS_PLATYPUS_EXCITED: name = "CHS_Platypus_Excited"; break;
            case Sounds.CHS_PLATYPUS_EXPLODEDELIMINATION: name = "CHS_Platypus_ExplodedElimination"; break;
            case Sounds.CHS_PLATYPUS_FALLELIMINATION: name = "CHS_Platypus_FallElimination"; break;
            case Sounds.CHS_PLATYPUS_GREATJUMP: name = "CHS_Platypus_GreatJump"; break;
            case Sounds.CHS_PLATYPUS_HEAVYLIFT: name = "CHS_Platypus_HeavyLift"; break;
            case Sounds.CHS_PLATYPUS_HURT: name = "CHS_Platypus_Hurt"; break;
            case Sounds.CHS_PLATYPUS_JUMP: name = "CHS_Platypus_Jump"; break;
            case Sounds.CHS_PLATYPUS_MOONSHINED: name = "CHS_Platypus_Moonshined"; break;
            case Sounds.CHS_PLATYPUS_MOONSHINEDRINK: name = "CHS_Platypus_MoonshineDrink"; break;
            case Sounds.CHS_PLATYPUS_OVERTAKING: name = "CHS_Platypus_Overtaking"; break;
            case Sounds.CHS_PLATYPUS_PICKUPCOIN: name = "CHS_Platypus_PickupCoin"; break;
            case Sounds.CHS_PLATYPUS_PLAYERCOLLISION: name = "CHS_Platypus_PlayerCollision"; break;
            case Sounds.CHS_PLATYPUS_SCAREDFALL: name = "CHS_Platypus_ScaredFall"; break;
            case Sounds.CHS_PLATYPUS_SURPRISED: name = "CHS_Platypus_Surprised"; break;
            case Sounds.CHS_PLATYPUS_THINKING: name = "CHS_Platypus_Thinking"; break;
            // Same twenty-action block, spelled with "Rhino". This is the last character block.
            // The thirteen characters here are the same set that recurs in the FINAL_FOX_OUTRO and
            // RESULT_FOX groups.
            case Sounds.CHS_RHINO_CELEBRATE: name = "CHS_Rhino_Celebrate"; break;
            case Sounds.CHS_RHINO_COLLABORATE: name = "CHS_Rhino_Collaborate"; break;
            case Sounds.CHS_RHINO_COLLISIONELIMINATION: name = "CHS_Rhino_CollisionElimination"; break;
            case Sounds.CHS_RHINO_DASHDOWNNINJA: name = "CHS_Rhino_DashDownNinja"; break;
            case Sounds.CHS_RHINO_ENDGAMECELEBRATION: name = "CHS_Rhino_EndgameCelebration"; break;
            case Sounds.CHS_RHINO_EVILGRIN: name = "CHS_Rhino_EvilGrin"; break;
            case Sounds.CHS_RHINO_EXCITED: name = "CHS_Rhino_Excited"; break;
            case Sounds.CHS_RHINO_EXPLODEDELIMINATION: name = "CHS_Rhino_ExplodedElimination"; break;
            case Sounds.CHS_RHINO_FALLELIMINATION: name = "CHS_Rhino_FallElimination"; break;
            case Sounds.CHS_RHINO_GREATJUMP: name = "CHS_Rhino_GreatJump"; break;
            case Sounds.CHS_RHINO_HEAVYLIFT: name = "CHS_Rhino_HeavyLift"; break;
            case Sounds.CHS_RHINO_HURT: name = "CHS_Rhino_Hurt"; break;
            case Sounds.CHS_RHINO_JUMP: name = "CHS_Rhino_Jump"; break;
            case Sounds.CHS_RHINO_MOONSHINED: name = "CHS_Rhino_Moonshined"; break;
            case Sounds.CHS_RHINO_MOONSHINEDRINK: name = "CHS_Rhino_MoonshineDrink"; break;
            case Sounds.CHS_RHINO_OVERTAKING: name = "CHS_Rhino_Overtaking"; break;
            case Sounds.CHS_RHINO_PICKUPCOIN: name = "CHS_Rhino_PickupCoin"; break;
            case Sounds.CHS_RHINO_PLAYERCOLLISION: name = "CHS_Rhino_PlayerCollision"; break;
            case Sounds.CHS_RHINO_SCAREDFALL: name = "CHS_Rhino_ScaredFall"; break;
            case Sounds.CHS_RHINO_SURPRISED: name = "CHS_Rhino_Surprised"; break;
            case Sounds.CHS_RHINO_THINKING: name = "CHS_Rhino_Thinking"; break;
            // CHU group. The coin magnet has separate start, loop and end clips, each with its own
            // entry.
            case Sounds.CHU_AMBIENT: name = "CHU_Ambient"; break;
            case Sounds.CHU_CHUTE_OPENING: name = "CHU_Chute_Opening"; break;
            // The magnet clips are listed alphabetically here: End, then Loop, then Start.
            case Sounds.CHU_COIN_MAGNET_END: name = "CHU_Coin_Magnet_End"; break;
            case Sounds.CHU_COIN_MAGNET_LOOP: name = "CHU_Coin_Magnet_Loop"; break;
            case Sounds.CHU_COIN_MAGNET_START: name = "CHU_Coin_Magnet_Start"; break;
            case Sounds.CHU_END_ROUND: name = "CHU_End_Round"; break;
            case Sounds.CHU_FOX_FIRST: name = "CHU_FOX_FIRST"; break;
            case Sounds.CHU_FOX_INTERRUPT: name = "CHU_FOX_INTERRUPT"; break;
            case Sounds.CHU_FOX_SECOND: name = "CHU_FOX_SECOND"; break;
            case Sounds.CHU_HALF_PULL: name = "CHU_Half_Pull"; break;
            case Sounds.CHU_HIT_GROUND_SAFE: name = "CHU_Hit_Ground_Safe"; break;
            case Sounds.CHU_INS_DEPLOY: name = "CHU_INS_DEPLOY"; break;
            case Sounds.CHU_INS_HOWTOWIN_A: name = "CHU_INS_HOWTOWIN_A"; break;
            case Sounds.CHU_INS_HOWTOWIN_B: name = "CHU_INS_HOWTOWIN_B"; break;
            case Sounds.CHU_INS_MOVE: name = "CHU_INS_MOVE"; break;
            case Sounds.CHU_LAND: name = "CHU_Land"; break;
            case Sounds.CHU_MUSIC: name = "CHU_Music"; break;
            case Sounds.CHU_PASS_BOMB: name = "CHU_Pass_Bomb"; break;
            case Sounds.CHU_PLAYER_BUMP: name = "CHU_Player_Bump"; break;
            case Sounds.CHU_START_ROUND: name = "CHU_Start_Round"; break;
            case Sounds.CHU_SUPER: name = "CHU_Super"; break;
            case Sounds.CHU_THROW_COIN: name = "CHU_Throw_Coin"; break;
            case Sounds.CHU_THROW_DYNAMITE: name = "CHU_Throw_Dynamite"; break;
            case Sounds.CHU_WARNING_SOUND: name = "CHU_Warning_Sound"; break;
            case Sounds.CHU_WATERFALL: name = "CHU_Waterfall"; break;
            // Customization group, prefix CUST. It includes several lettered fox variants (A, B,
            // C), and each variant maps to its own clip.
            case Sounds.CUST_ANIMAL_SHAKE: name = "CUST_Animal_Shake"; break;
            case Sounds.CUST_BOX_CRASH: name = "CUST_Box_Crash"; break;
            case Sounds.CUST_BOX_SHAKE: name = "CUST_Box_Shake"; break;
            case Sounds.CUST_CAMERA_CLICK: name = "CUST_Camera_Click"; break;
            case Sounds.CUST_DOOR_FALL: name = "CUST_Door_Fall"; break;
            case Sounds.CUST_DOOR_HIT_GROUND: name = "CUST_Door_Hit_Ground"; break;
            case Sounds.CUST_FOX_ADD_AI: name = "CUST_FOX_ADD_AI"; break;
            case Sounds.CUST_FOX_AGAIN: name = "CUST_FOX_AGAIN"; break;
            // FIRSTTIMES is a complete line of its own here, not the _FIRSTTIMES suffix used by
            // the GEN item pairs.
            case Sounds.CUST_FOX_FIRSTTIMES: name = "CUST_FOX_FIRSTTIMES"; break;
            case Sounds.CUST_FOX_INTRO_A: name = "CUST_FOX_INTRO_A"; break;
            case Sounds.CUST_FOX_INTRO_B: name = "CUST_FOX_INTRO_B"; break;
            case Sounds.CUST_FOX_INTRO_C: name = "CUST_FOX_INTRO_C"; break;
            case Sounds.CUST_FOX_WELCOME_A: name = "CUST_FOX_WELCOME_A"; break;
            case Sounds.CUST_FOX_WELCOME_B: name = "CUST_FOX_WELCOME_B"; break;
            case Sounds.CUST_FOX_WELCOME_C: name = "CUST_FOX_WELCOME_C"; break;
            // Three run-together words in the member become "FoxHangingPhone", with one capital
            // per word.
            case Sounds.CUST_FOXHANGINGPHONE: name = "CUST_FoxHangingPhone"; break;
            case Sounds.CUST_FOXPICKINGPHONE: name = "CUST_FoxPickingPhone"; break;
            // The member's underscore survives between the two parts, so INTROVIDEO_MUSIC becomes
            // "IntroVideo_Music", with one capital inside the first part.
            case Sounds.CUST_INTROVIDEO_MUSIC: name = "CUST_IntroVideo_Music"; break;
            case Sounds.CUST_MUSIC: name = "CUST_Music"; break;
            // Because the member has no underscore before MUSIC, the string has none either:
            // "CUST_OpeningMusic", compared with "CUST_Music" on the line before.
            case Sounds.CUST_OPENINGMUSIC: name = "CUST_OpeningMusic"; break;
            case Sounds.CUST_SELFIE_TAKEN: name = "CUST_Selfie_Taken"; break;
            // CUST_SHAKE, CUST_ANIMAL_SHAKE, CUST_BOX_SHAKE and WALK_SHAKE are four separate
            // members, each with its own string.
            case Sounds.CUST_SHAKE: name = "CUST_Shake"; break;
            case Sounds.CUST_WRECKING_CRASH: name = "CUST_Wrecking_Crash"; break;
            case Sounds.CUST_WRECKING_SWOOSH: name = "CUST_Wrecking_Swoosh"; break;
            // Debug toggle sounds, kept in the same lookup as the game sounds.
            case Sounds.DBG_TOGGLE_VALUE_OFF: name = "DBG_Toggle_Value_Off"; break;
            case Sounds.DBG_TOGGLE_VALUE_ON: name = "DBG_Toggle_Value_On"; break;
            // The END group has only these two cases, and both use the
            // prefix-then-capitalised-words form.
            case Sounds.END_CHEERING: name = "END_Cheering"; break;
            case Sounds.END_COINSDROP: name = "END_CoinsDrop"; break;
            // Final-stage group. Animation-driven effects use the FINAL_Anim_ prefix in mixed
            // case.
            case Sounds.FINAL_AMBIENT: name = "FINAL_Ambient"; break;
            case Sounds.FINAL_ANIM_BOXOPEN: name = "FINAL_Anim_BoxOpen"; break;
            case Sounds.FINAL_ANIM_BOXSHAKING: name = "FINAL_Anim_BoxShaking"; break;
            case Sounds.FINAL_ANIM_FOXHITSPLAYER: name = "FINAL_Anim_FoxHitsPlayer"; break;
            case Sounds.FINAL_ANIM_LAND: name = "FINAL_Anim_Land"; break;
            case Sounds.FINAL_ANIM_PLAYERFALLS: name = "FINAL_Anim_PlayerFalls"; break;
            case Sounds.FINAL_ANIM_PLAYERUNSTABLE: name = "FINAL_Anim_PlayerUnstable"; break;
            case Sounds.FINAL_ANIM_PRIZEHITPLAYER: name = "FINAL_Anim_PrizeHitPlayer"; break;
            case Sounds.FINAL_ANIM_PRIZEPOP: name = "FINAL_Anim_PrizePop"; break;
            case Sounds.FINAL_ANIM_PRIZESHIMMERING: name = "FINAL_Anim_PrizeShimmering"; break;
            case Sounds.FINAL_BALLOONDASH: name = "FINAL_BalloonDash"; break;
            case Sounds.FINAL_BOMBLAND: name = "FINAL_BombLand"; break;
            case Sounds.FINAL_BOMBTHROW: name = "FINAL_BombThrow"; break;
            case Sounds.FINAL_BUTTON: name = "FINAL_Button"; break;
            case Sounds.FINAL_CHEERING: name = "FINAL_Cheering"; break;
            // The two counting-crowns strings share the stem "FINAL_CountingCrowns_" and differ
            // only in their last word.
            case Sounds.FINAL_COUNTINGCROWNS_DING: name = "FINAL_CountingCrowns_Ding"; break;
            case Sounds.FINAL_COUNTINGCROWNS_SWOOSH: name = "FINAL_CountingCrowns_Swoosh"; break;
            // Unlike its neighbours, this string stays fully upper case, so its spelling cannot be
            // inferred from the surrounding entries.
            case Sounds.FINAL_CROWN_WINNER: name = "FINAL_CROWN_WINNER"; break;
            // The neighbouring crown entry is fully upper case, while this one is
            // "FINAL_CrownEnd", so the two crown strings follow different patterns.
            case Sounds.FINAL_CROWNEND: name = "FINAL_CrownEnd"; break;
            case Sounds.FINAL_CURTAIN: name = "FINAL_Curtain"; break;
            case Sounds.FINAL_DASH: name = "FINAL_Dash"; break;
            case Sounds.FINAL_DIZZY: name = "FINAL_Dizzy"; break;
            // "Drumroll" keeps a lower-case r here, just as "PRISON_Drumroll" does in the prison
            // group.
            case Sounds.FINAL_DRUMROLL: name = "FINAL_Drumroll"; break;
            case Sounds.FINAL_ELECTRICFENCE: name = "FINAL_ElectricFence"; break;
            case Sounds.FINAL_ENDING: name = "FINAL_Ending"; break;
            case Sounds.FINAL_FLOORFALL: name = "FINAL_FloorFall"; break;
            case Sounds.FINAL_FLOORPOP: name = "FINAL_FloorPop"; break;
            // Fox voice lines for the final stage, all kept fully upper case.
            case Sounds.FINAL_FOX_ANIMAL_FALLING: name = "FINAL_FOX_ANIMAL_FALLING"; break;
            // MULTIPLE is a separate member from the single ANIMAL_FALLING line above and has its
            // own string.
            case Sounds.FINAL_FOX_ANIMAL_FALLING_MULTIPLE: name = "FINAL_FOX_ANIMAL_FALLING_MULTIPLE"; break;
            case Sounds.FINAL_FOX_AUCTIONCONGRATS: name = "FINAL_FOX_AUCTIONCONGRATS"; break;
            case Sounds.FINAL_FOX_AUCTIONINTRO1: name = "FINAL_FOX_AUCTIONINTRO1"; break;
            // The digit at the end of BEGIN1 and AUCTIONINTRO1 is carried over unchanged.
            case Sounds.FINAL_FOX_BEGIN1: name = "FINAL_FOX_BEGIN1"; break;
            case Sounds.FINAL_FOX_BIKE: name = "FINAL_FOX_BIKE"; break;
            case Sounds.FINAL_FOX_BOUNCY: name = "FINAL_FOX_BOUNCY"; break;
            // The mode word here is CHAIRS, plural, while the walk intro uses CHAIR. A name built
            // from a single mode word would therefore miss one of the two.
            case Sounds.FINAL_FOX_CHAIRS: name = "FINAL_FOX_CHAIRS"; break;
            case Sounds.FINAL_FOX_CONSOLIDATION: name = "FINAL_FOX_CONSOLIDATION"; break;
            case Sounds.FINAL_FOX_CROWN_INTRO: name = "FINAL_FOX_CROWN_INTRO"; break;
            case Sounds.FINAL_FOX_CROWN_OUTRO: name = "FINAL_FOX_CROWN_OUTRO"; break;
            case Sounds.FINAL_FOX_CROWN_OUTRO_CALL: name = "FINAL_FOX_CROWN_OUTRO_CALL"; break;
            case Sounds.FINAL_FOX_FLAP: name = "FINAL_FOX_FLAP"; break;
            case Sounds.FINAL_FOX_HEAVY: name = "FINAL_FOX_HEAVY"; break;
            case Sounds.FINAL_FOX_HOT: name = "FINAL_FOX_HOT"; break;
            case Sounds.FINAL_FOX_ICE: name = "FINAL_FOX_ICE"; break;
            case Sounds.FINAL_FOX_JOG: name = "FINAL_FOX_JOG"; break;
            case Sounds.FINAL_FOX_KINGS: name = "FINAL_FOX_KINGS"; break;
            // The two numbered fox lines stay upper case with their digits, while the effect
            // FINAL_LEVELCRUMBLES gives the mixed-case plural "FINAL_LevelCrumbles".
            case Sounds.FINAL_FOX_LEVELCRUMBLE1: name = "FINAL_FOX_LEVELCRUMBLE1"; break;
            case Sounds.FINAL_FOX_LEVELCRUMBLE2: name = "FINAL_FOX_LEVELCRUMBLE2"; break;
            case Sounds.FINAL_FOX_LOCK: name = "FINAL_FOX_LOCK"; break;
            // One outro line per character, covering the same thirteen characters as the CHS
            // blocks.
            case Sounds.FINAL_FOX_OUTRO_BABOON: name = "FINAL_FOX_OUTRO_BABOON"; break;
            case Sounds.FINAL_FOX_OUTRO_CHICKEN: name = "FINAL_FOX_OUTRO_CHICKEN"; break;
            case Sounds.FINAL_FOX_OUTRO_COW: name = "FINAL_FOX_OUTRO_COW"; break;
            case Sounds.FINAL_FOX_OUTRO_CROCODILE: name = "FINAL_FOX_OUTRO_CROCODILE"; break;
            case Sounds.FINAL_FOX_OUTRO_DUMMY: name = "FINAL_FOX_OUTRO_DUMMY"; break;
            case Sounds.FINAL_FOX_OUTRO_ELEPHANT: name = "FINAL_FOX_OUTRO_ELEPHANT"; break;
            case Sounds.FINAL_FOX_OUTRO_ELK: name = "FINAL_FOX_OUTRO_ELK"; break;
            case Sounds.FINAL_FOX_OUTRO_GIRAFFE: name = "FINAL_FOX_OUTRO_GIRAFFE"; break;
            case Sounds.FINAL_FOX_OUTRO_HORSE: name = "FINAL_FOX_OUTRO_HORSE"; break;
            case Sounds.FINAL_FOX_OUTRO_HOUND: name = "FINAL_FOX_OUTRO_HOUND"; break;
            // Outro lines per cosmetic item, followed by the remaining per-character outro lines
            // in alphabetical order.
            case Sounds.FINAL_FOX_OUTRO_ITEM_BANDAGE: name = "FINAL_FOX_OUTRO_ITEM_BANDAGE"; break;
            case Sounds.FINAL_FOX_OUTRO_ITEM_BRACELET: name = "FINAL_FOX_OUTRO_ITEM_BRACELET"; break;
            case Sounds.FINAL_FOX_OUTRO_ITEM_COWBOYHAT: name = "FINAL_FOX_OUTRO_ITEM_COWBOYHAT"; break;
            case Sounds.FINAL_FOX_OUTRO_ITEM_CURLYMUSTACHE: name = "FINAL_FOX_OUTRO_ITEM_CURLYMUSTACHE"; break;
            case Sounds.FINAL_FOX_OUTRO_ITEM_FLOWERHAT: name = "FINAL_FOX_OUTRO_ITEM_FLOWERHAT"; break;
            case Sounds.FINAL_FOX_OUTRO_ITEM_MUSTACHE: name = "FINAL_FOX_OUTRO_ITEM_MUSTACHE"; break;
            case Sounds.FINAL_FOX_OUTRO_ITEM_NERDYGLASSES: name = "FINAL_FOX_OUTRO_ITEM_NERDYGLASSES"; break;
            case Sounds.FINAL_FOX_OUTRO_ITEM_SAFETYHELMET: name = "FINAL_FOX_OUTRO_ITEM_SAFETYHELMET"; break;
            case Sounds.FINAL_FOX_OUTRO_ITEM_SAILORHAT: name = "FINAL_FOX_OUTRO_ITEM_SAILORHAT"; break;
            case Sounds.FINAL_FOX_OUTRO_ITEM_SUNGLASSES: name = "FINAL_FOX_OUTRO_ITEM_SUNGLASSES"; break;
            // ITEM sorts between HOUND and PIG, which is why the character outros resume here
            // after the item lines. All thirteen character outros are still present.
            case Sounds.FINAL_FOX_OUTRO_PIG: name = "FINAL_FOX_OUTRO_PIG"; break;
            case Sounds.FINAL_FOX_OUTRO_PLATYPUS: name = "FINAL_FOX_OUTRO_PLATYPUS"; break;
            case Sounds.FINAL_FOX_OUTRO_RHINO: name = "FINAL_FOX_OUTRO_RHINO"; break;
            case Sounds.FINAL_FOX_PARA: name = "FINAL_FOX_PARA"; break;
            case Sounds.FINAL_FOX_PSYCHO: name = "FINAL_FOX_PSYCHO"; break;
            case Sounds.FINAL_FOX_RESTART: name = "FINAL_FOX_RESTART"; break;
            case Sounds.FINAL_FOX_ROCKET: name = "FINAL_FOX_ROCKET"; break;
            case Sounds.FINAL_FOX_TRAPPY: name = "FINAL_FOX_TRAPPY"; break;
            case Sounds.FINAL_FOX_TRY_OUT: name = "FINAL_FOX_TRY_OUT"; break;
            case Sounds.FINAL_FOX_WELCOME: name = "FINAL_FOX_WELCOME"; break;
            // "FINAL_FreezeGun" is its own member and string, separate from the general
            // "GEN_FreezeRay".
            case Sounds.FINAL_FREEZEGUN: name = "FINAL_FreezeGun"; break;
            case Sounds.FINAL_INS_AUCTION_HOWTOWIN: name = "FINAL_INS_AUCTION_HOWTOWIN"; break;
            case Sounds.FINAL_INS_BUTTON: name = "FINAL_INS_BUTTON"; break;
            case Sounds.FINAL_INS_HOWTOWIN: name = "FINAL_INS_HOWTOWIN"; break;
            case Sounds.FINAL_INS_HOWTOWIN_CROWN: name = "FINAL_INS_HOWTOWIN_CROWN"; break;
            // This string is "FINAL_Jet", with an upper-case prefix, while ROCKET_JET gives
            // "Rocket_Jet".
            case Sounds.FINAL_JET: name = "FINAL_Jet"; break;
            case Sounds.FINAL_JUMP: name = "FINAL_Jump"; break;
            // LANDMINE becomes "LandMine", with a capital M.
            case Sounds.FINAL_LANDMINE: name = "FINAL_LandMine"; break;
            case Sounds.FINAL_LEVELCRUMBLES: name = "FINAL_LevelCrumbles"; break;
            // Final-stage music has three distinct clips: normal, fast and slow. Each is a
            // separate entry.
            case Sounds.FINAL_MUSIC: name = "FINAL_Music"; break;
            case Sounds.FINAL_MUSIC_FAST: name = "FINAL_Music_Fast"; break;
            case Sounds.FINAL_OPENPRESENT: name = "FINAL_OpenPresent"; break;
            case Sounds.FINAL_PLAYERSHAKEHEAD: name = "FINAL_PlayerShakeHead"; break;
            // The slow variant puts its adjective first, "FINAL_SlowMusic", while the fast one
            // appends it, "FINAL_Music_Fast", so the two are not built from a single pattern.
            case Sounds.FINAL_SLOWMUSIC: name = "FINAL_SlowMusic"; break;
            case Sounds.FINAL_STAGELIFT: name = "FINAL_StageLift"; break;
            // Flap group. The finish line entry below starts with "Flap_" in mixed case, while the
            // rest of the group uses "FLAP_".
            case Sounds.FLAP_BIGNUTROLL: name = "FLAP_BigNutRoll"; break;
            case Sounds.FLAP_CHESTNUTFLIES: name = "FLAP_ChestnutFlies"; break;
            case Sounds.FLAP_CHESTNUTHITGROUND: name = "FLAP_ChestnutHitGround"; break;
            case Sounds.FLAP_CHESTNUTPUSH: name = "FLAP_ChestnutPush"; break;
            case Sounds.FLAP_CHESTNUTPUSHBIG: name = "FLAP_ChestnutPushBig"; break;
            case Sounds.FLAP_CHESTNUTSTUN: name = "FLAP_ChestnutStun"; break;
            case Sounds.FLAP_CRACKINGEGG: name = "FLAP_CrackingEgg"; break;
            case Sounds.FLAP_DEATHSOUND: name = "FLAP_DeathSound"; break;
            case Sounds.FLAP_DIZZY: name = "FLAP_Dizzy"; break;
            case Sounds.FLAP_FINISHLINE: name = "Flap_FinishLine"; break;
            case Sounds.FLAP_FOX_INTRO: name = "FLAP_FOX_INTRO"; break;
            case Sounds.FLAP_FOX_SECONDROUND: name = "FLAP_FOX_SECONDROUND"; break;
            case Sounds.FLAP_GREENNUTPUSH: name = "FLAP_GreenNutPush"; break;
            case Sounds.FLAP_INS_BUTTON: name = "FLAP_INS_BUTTON"; break;
            case Sounds.FLAP_INS_HOWTOWIN: name = "FLAP_INS_HOWTOWIN"; break;
            // Four numbered jet burst clips. Each number is a separate entry, so adding a fifth
            // clip needs a new enum member as well as a new case.
            case Sounds.FLAP_JETBURST_01: name = "FLAP_JetBurst_01"; break;
            case Sounds.FLAP_JETBURST_02: name = "FLAP_JetBurst_02"; break;
            case Sounds.FLAP_JETBURST_03: name = "FLAP_JetBurst_03"; break;
            case Sounds.FLAP_JETBURST_04: name = "FLAP_JetBurst_04"; break;
            case Sounds.FLAP_MUSIC: name = "FLAP_Music"; break;
            case Sounds.FLAP_PUSHBUMP: name = "FLAP_PushBump"; break;
            case Sounds.FLAP_SPINNER: name = "FLAP_Spinner"; break;
            // The underscore in TIPPER_NUTS carries over to "FLAP_Tipper_Nuts", while TIPPERPUSH,
            // which has none, becomes "FLAP_TipperPush".
            case Sounds.FLAP_TIPPER_NUTS: name = "FLAP_Tipper_Nuts"; break;
            case Sounds.FLAP_TIPPERPUSH: name = "FLAP_TipperPush"; break;
            case Sounds.FLAP_TOUCHINGMUSHROOM: name = "FLAP_TouchingMushroom"; break;
            // This entry uses the prefix FLAPPY, not FLAP, although the sound sits beside the flap
            // entries.
            case Sounds.FLAPPY_AMBIENT: name = "FLAPPY_Ambient"; break;
            // General group, prefix GEN. These sounds are shared across modes: countdowns, timers,
            // UI, crowd and fanfares.
            case Sounds.GEN_BOING: name = "GEN_Boing"; break;
            // The GEN bomb clips are separate from the LOCK bomb clips; for example, GEN_BOMB_FUSE
            // and LOCK_BOMB_FUSE return different strings.
            case Sounds.GEN_BOMB_EXPLOSION: name = "GEN_Bomb_Explosion"; break;
            case Sounds.GEN_BOMB_FUSE: name = "GEN_Bomb_Fuse"; break;
            case Sounds.GEN_BREAKINGHEART: name = "GEN_BreakingHeart"; break;
            case Sounds.GEN_BUTTON_PRESS: name = "GEN_Button_Press"; break;
            case Sounds.GEN_CALLRINGING: name = "GEN_CallRinging"; break;
            case Sounds.GEN_CAMERACLICK: name = "GEN_CameraClick"; break;
            // Client-side sounds carry GEN_Client_ in their clip names.
            case Sounds.GEN_CLIENT_CALIBRATION_FAIL: name = "GEN_Client_Calibration_Fail"; break;
            case Sounds.GEN_CLIENT_CALIBRATION_LOADING: name = "GEN_Client_Calibration_Loading"; break;
            case Sounds.GEN_CLIENT_CALIBRATION_SUCCESS: name = "GEN_Client_Calibration_Success"; break;
            case Sounds.GEN_CLIENT_COINCOLLECTED: name = "GEN_Client_CoinCollected"; break;
            case Sounds.GEN_CLIENT_EVERYONEREADY: name = "GEN_Client_EveryoneReady"; break;
            case Sounds.GEN_CLIENT_EVERYONEREADYEND: name = "GEN_Client_EveryoneReadyEnd"; break;
            case Sounds.GEN_CLIENT_NOTIFICATION: name = "GEN_Client_Notification"; break;
            case Sounds.GEN_CLIENT_PLACINGTRAP: name = "GEN_Client_PlacingTrap"; break;
            case Sounds.GEN_CLIENT_PULLARROW: name = "GEN_Client_PullArrow"; break;
            case Sounds.GEN_CLIENT_RELEASEARROW: name = "GEN_Client_ReleaseArrow"; break;
            // GEN_COIN_COLLECTED gives "GEN_Coin_Collected" and GEN_CLIENT_COINCOLLECTED gives
            // "GEN_Client_CoinCollected". These are two members, and each is looked up by its own
            // name.
            case Sounds.GEN_COIN_COLLECTED: name = "GEN_Coin_Collected"; break;
            case Sounds.GEN_COIN_HIT_GROUND: name = "GEN_Coin_Hit_Ground"; break;
            case Sounds.GEN_CONFETTI_FIRE: name = "GEN_Confetti_Fire"; break;
            // Countdown clips are separate per number. The entries are listed in alphabetical
            // order, which is not the order they are played in.
            case Sounds.GEN_COUNTDOWN_1: name = "GEN_Countdown_1"; break;
            case Sounds.GEN_COUNTDOWN_2: name = "GEN_Countdown_2"; break;
            case Sounds.GEN_COUNTDOWN_3: name = "GEN_Countdown_3"; break;
            // Here the middle word CREDITS stays upper case, giving "GEN_CREDITS_Music", unlike
            // the "GEN_Client_" entries.
            case Sounds.GEN_CREDITS_MUSIC: name = "GEN_CREDITS_Music"; break;
            case Sounds.GEN_CROWDBOO: name = "GEN_CrowdBoo"; break;
            case Sounds.GEN_CROWDCHEER: name = "GEN_CrowdCheer"; break;
            case Sounds.GEN_CROWDVERYLONG: name = "GEN_CrowdVeryLong"; break;
            case Sounds.GEN_DIZZY: name = "GEN_Dizzy"; break;
            case Sounds.GEN_EXPLOSION: name = "GEN_Explosion"; break;
            case Sounds.GEN_FACE_SCANNING: name = "GEN_Face_Scanning"; break;
            case Sounds.GEN_FAVORITE_FANFARE: name = "GEN_Favorite_Fanfare"; break;
            // Item voice lines come in pairs: a general clip and a _FIRSTTIMES variant. Both
            // members need a case.
            case Sounds.GEN_FOX_BOTTLEROCKET: name = "GEN_FOX_BOTTLEROCKET"; break;
            case Sounds.GEN_FOX_BOTTLEROCKET_FIRSTTIMES: name = "GEN_FOX_BOTTLEROCKET_FIRSTTIMES"; break;
            case Sounds.GEN_FOX_CLOCK: name = "GEN_FOX_CLOCK"; break;
            // The three lettered exclamations are separate members, and each returns its own
            // string.
            case Sounds.GEN_FOX_EXCLAMATION_A: name = "GEN_FOX_EXCLAMATION_A"; break;
            case Sounds.GEN_FOX_EXCLAMATION_B: name = "GEN_FOX_EXCLAMATION_B"; break;
            case Sounds.GEN_FOX_EXCLAMATION_C: name = "GEN_FOX_EXCLAMATION_C"; break;
            case Sounds.GEN_FOX_FREEZERAY: name = "GEN_FOX_FREEZERAY"; break;
            case Sounds.GEN_FOX_FREEZERAY_FIRSTTIMES: name = "GEN_FOX_FREEZERAY_FIRSTTIMES"; break;
            case Sounds.GEN_FOX_HOTSAUCE: name = "GEN_FOX_HOTSAUCE"; break;
            case Sounds.GEN_FOX_HOTSAUCE_FIRSTTIMES: name = "GEN_FOX_HOTSAUCE_FIRSTTIMES"; break;
            case Sounds.GEN_FOX_RANDOM: name = "GEN_FOX_RANDOM"; break;
            case Sounds.GEN_FOXSWINGPULLEDUP: name = "GEN_FoxSwingPulledUp"; break;
            case Sounds.GEN_FOXSWINGS: name = "GEN_FoxSwings"; break;
            // The effect "GEN_FreezeRay" and the voice line GEN_FOX_FREEZERAY share a word, but
            // FOX in the member name is the only thing that separates them.
            case Sounds.GEN_FREEZERAY: name = "GEN_FreezeRay"; break;
            case Sounds.GEN_GUNSHOT: name = "GEN_GunShot"; break;
            case Sounds.GEN_HIT: name = "GEN_Hit"; break;
            case Sounds.GEN_HIT_GROUND: name = "GEN_Hit_Ground"; break;
            case Sounds.GEN_HOMINGLAUNCHED: name = "GEN_HomingLaunched"; break;
            // This line keeps the member's underscores and mixed case, "GEN_How_To_Win". The INS
            // lines instead spell it as one upper-case word, HOWTOWIN.
            case Sounds.GEN_HOW_TO_WIN: name = "GEN_How_To_Win"; break;
            case Sounds.GEN_INCOMING_MESSAGE: name = "GEN_Incoming_Message"; break;
            case Sounds.GEN_INS_DOUBLEPOINTS: name = "GEN_INS_DOUBLEPOINTS"; break;
            case Sounds.GEN_INS_DYNAMITE: name = "GEN_INS_DYNAMITE"; break;
            // Lettered how-to-win variants. C2 is a separate clip from C.
            case Sounds.GEN_INS_HOWTOWIN_FRANTICS_A: name = "GEN_INS_HOWTOWIN_FRANTICS_A"; break;
            case Sounds.GEN_INS_HOWTOWIN_FRANTICS_B: name = "GEN_INS_HOWTOWIN_FRANTICS_B"; break;
            case Sounds.GEN_INS_HOWTOWIN_FRANTICS_C: name = "GEN_INS_HOWTOWIN_FRANTICS_C"; break;
            case Sounds.GEN_INS_HOWTOWIN_FRANTICS_C2: name = "GEN_INS_HOWTOWIN_FRANTICS_C2"; break;
            case Sounds.GEN_INS_HOWTOWIN_FRANTICS_D: name = "GEN_INS_HOWTOWIN_FRANTICS_D"; break;
            case Sounds.GEN_INS_HOWTOWIN_FRANTICS_E: name = "GEN_INS_HOWTOWIN_FRANTICS_E"; break;
            case Sounds.GEN_INS_HOWTOWIN_FRANTICS_F: name = "GEN_INS_HOWTOWIN_FRANTICS_F"; break;
            case Sounds.GEN_INS_HOWTOWIN_FRANTICS_G: name = "GEN_INS_HOWTOWIN_FRANTICS_G"; break;
            case Sounds.GEN_INS_MOVE_A: name = "GEN_INS_MOVE_A"; break;
            case Sounds.GEN_INS_MOVE_B: name = "GEN_INS_MOVE_B"; break;
            case Sounds.GEN_INS_MOVE_C: name = "GEN_INS_MOVE_C"; break;
            case Sounds.GEN_INS_POINTS: name = "GEN_INS_POINTS"; break;
            case Sounds.GEN_INS_SABOTAGE: name = "GEN_INS_SABOTAGE"; break;
            case Sounds.GEN_INS_TIMER: name = "GEN_INS_TIMER"; break;
            case Sounds.GEN_INVINCIBLE: name = "GEN_Invincible"; break;
            case Sounds.GEN_JUMP: name = "GEN_Jump"; break;
            case Sounds.GEN_JUMPONCHAIR: name = "GEN_JumpOnChair"; break;
            // A dedicated clip name exists for a missing sound. The switch itself still returns
            // null, not this clip, when no case matches.
            case Sounds.GEN_MISSING_SOUND: name = "GEN_Missing_Sound"; break;
            case Sounds.GEN_MOTOR_SPRING: name = "GEN_Motor_Spring"; break;
            case Sounds.GEN_NEUTRALPOSITIONDONE: name = "GEN_NeutralPositionDone"; break;
            case Sounds.GEN_PLAYER_READY_SERVER: name = "GEN_Player_Ready_Server"; break;
            case Sounds.GEN_PUFF_SMOKE: name = "GEN_Puff_Smoke"; break;
            case Sounds.GEN_PUSH_TRY: name = "GEN_Push_Try"; break;
            case Sounds.GEN_RESPAWN: name = "GEN_Respawn"; break;
            case Sounds.GEN_REVERSED_ROAD_BOOST: name = "GEN_Reversed_Road_Boost"; break;
            case Sounds.GEN_ROAD_BOOST: name = "GEN_Road_Boost"; break;
            case Sounds.GEN_ROUND_START: name = "GEN_Round_Start"; break;
            // ROUNDSCORESCREEN becomes "RoundScoreScreen", and the part after the underscore gets
            // one capital per word, as in "AvatarCenterToSide".
            case Sounds.GEN_ROUNDSCORESCREEN_AVATARCENTERTOSIDE: name = "GEN_RoundScoreScreen_AvatarCenterToSide"; break;
            case Sounds.GEN_ROUNDSCORESCREEN_AVATARSIDETOCENTER: name = "GEN_RoundScoreScreen_AvatarSideToCenter"; break;
            case Sounds.GEN_ROUNDSCORESCREEN_SCORE: name = "GEN_RoundScoreScreen_Score"; break;
            case Sounds.GEN_SECRETWINNER_FANFARE: name = "GEN_SecretWinner_Fanfare"; break;
            case Sounds.GEN_SEND_MESSAGE: name = "GEN_Send_Message"; break;
            case Sounds.GEN_SIGN_DROP: name = "GEN_Sign_Drop"; break;
            case Sounds.GEN_SILENCE: name = "GEN_Silence"; break;
            // The three volume slider sounds keep their upper-case names.
            case Sounds.GEN_SLIDER_MUSIC: name = "GEN_SLIDER_MUSIC"; break;
            case Sounds.GEN_SLIDER_SFX: name = "GEN_SLIDER_SFX"; break;
            case Sounds.GEN_SLIDER_VO: name = "GEN_SLIDER_VO"; break;
            case Sounds.GEN_SLIPPINGONBANANA: name = "GEN_SlippingOnBanana"; break;
            case Sounds.GEN_SLOWMO: name = "GEN_SlowMo"; break;
            case Sounds.GEN_SPEEDER: name = "GEN_Speeder"; break;
            case Sounds.GEN_TIMER_CENTERED: name = "GEN_Timer_Centered"; break;
            case Sounds.GEN_TIMER_MOVETOBACK: name = "GEN_Timer_MoveToBack"; break;
            case Sounds.GEN_TIMER_MOVETOCENTER: name = "GEN_Timer_MoveToCenter"; break;
            // "GEN_Timer_Time_Up" and "GEN_TimesUp" a few lines below belong to two separate
            // members.
            case Sounds.GEN_TIMER_TIME_UP: name = "GEN_Timer_Time_Up"; break;
            case Sounds.GEN_TIMER_WARN: name = "GEN_Timer_Warn"; break;
            case Sounds.GEN_TIMER_WARN_SEC: name = "GEN_Timer_Warn_Sec"; break;
            case Sounds.GEN_TIMESUP: name = "GEN_TimesUp"; break;
            // The digits of TURNPAGE01 and TURNPAGE02 are kept as they are, directly after
            // "TurnPage".
            case Sounds.GEN_TURNPAGE01: name = "GEN_TurnPage01"; break;
            case Sounds.GEN_TURNPAGE02: name = "GEN_TurnPage02"; break;
            case Sounds.GEN_TUTORIALPHONEPRESS: name = "GEN_TutorialPhonePress"; break;
            case Sounds.GEN_UI_LOADED: name = "GEN_UI_Loaded"; break;
            // GEN_UI_OPTIONS stays fully upper case, while its neighbours such as "GEN_UI_Loaded"
            // use mixed case.
            case Sounds.GEN_UI_OPTIONS: name = "GEN_UI_OPTIONS"; break;
            case Sounds.GEN_UI_SECONDARYCLICK: name = "GEN_UI_SecondaryClick"; break;
            case Sounds.GEN_UI_SWOOSH: name = "GEN_UI_Swoosh"; break;
            case Sounds.GEN_UI_TUTORIALMSG: name = "GEN_UI_TutorialMsg"; break;
            // WEEEECROWD keeps its four e's in the string, "GEN_WeeeeCrowd".
            case Sounds.GEN_WEEEECROWD: name = "GEN_WeeeeCrowd"; break;
            case Sounds.GEN_WINNER_FANFARE: name = "GEN_Winner_Fanfare"; break;
            // Heavy group. The engine has a loop clip plus separate cut and no-energy clips.
            case Sounds.HEAVY_AMBIENT: name = "HEAVY_Ambient"; break;
            case Sounds.HEAVY_BALL_DROP_ITEMS: name = "HEAVY_Ball_Drop_Items"; break;
            case Sounds.HEAVY_BALL_ROLL_LOOP: name = "HEAVY_Ball_Roll_Loop"; break;
            case Sounds.HEAVY_BALLDROPS: name = "HEAVY_BallDrops"; break;
            case Sounds.HEAVY_BALLHITWALL: name = "HEAVY_BallHitWall"; break;
            case Sounds.HEAVY_BUMPER_TRIGGER: name = "HEAVY_Bumper_Trigger"; break;
            // CARTAPULT is spelled the same way in the member and in the string.
            case Sounds.HEAVY_CARTAPULT_TRIGGER: name = "HEAVY_Cartapult_Trigger"; break;
            case Sounds.HEAVY_CLAW: name = "HEAVY_Claw"; break;
            case Sounds.HEAVY_DOOR_OPEN: name = "HEAVY_Door_Open"; break;
            case Sounds.HEAVY_DYNAMITE_EXPLOSION: name = "HEAVY_Dynamite_Explosion"; break;
            case Sounds.HEAVY_FLIPPER_TRIGGER: name = "HEAVY_Flipper_Trigger"; break;
            case Sounds.HEAVY_FOX_INTERRUPT: name = "HEAVY_FOX_INTERRUPT"; break;
            case Sounds.HEAVY_FOX_INTRO: name = "HEAVY_FOX_INTRO"; break;
            // Each short word in IN_DA_HOLE is capitalised separately: "In_Da_Hole".
            case Sounds.HEAVY_IN_DA_HOLE: name = "HEAVY_In_Da_Hole"; break;
            case Sounds.HEAVY_INS_BUTTON: name = "HEAVY_INS_BUTTON"; break;
            case Sounds.HEAVY_INS_HOWTOWIN: name = "HEAVY_INS_HOWTOWIN"; break;
            case Sounds.HEAVY_MUSIC: name = "HEAVY_Music"; break;
            case Sounds.HEAVY_PLAYER_CUT_ENGINE: name = "HEAVY_Player_Cut_Engine"; break;
            case Sounds.HEAVY_PLAYER_DEATH: name = "HEAVY_Player_Death"; break;
            case Sounds.HEAVY_PLAYER_ENGINE_LOOP: name = "HEAVY_Player_Engine_Loop"; break;
            case Sounds.HEAVY_PLAYER_NO_ENERGY: name = "HEAVY_Player_No_Energy"; break;
            case Sounds.HEAVY_PLAYER_POP_OFF_BALL: name = "HEAVY_Player_Pop_Off_Ball"; break;
            case Sounds.HEAVY_PULLINGLEVER: name = "HEAVY_PullingLever"; break;
            case Sounds.HEAVY_SCOREGOAL: name = "HEAVY_ScoreGoal"; break;
            case Sounds.HEAVY_SEWER_SHOTGUN_TRIGGER: name = "HEAVY_Sewer_Shotgun_Trigger"; break;
            case Sounds.HEAVY_STOMP: name = "HEAVY_Stomp"; break;
            // TUT keeps only its first capital, "Tut", in both goal entries.
            case Sounds.HEAVY_TUT_GOAL_CLOSE: name = "HEAVY_Tut_Goal_Close"; break;
            case Sounds.HEAVY_TUT_GOAL_OPEN: name = "HEAVY_Tut_Goal_Open"; break;
            // Hot group. Vehicle part voice lines come as FRONT/REAR pairs for some parts and as
            // single clips for others.
            case Sounds.HOT_AIR_WRENCH: name = "HOT_Air_Wrench"; break;
            case Sounds.HOT_AMBIENT: name = "HOT_Ambient"; break;
            case Sounds.HOT_CHEER: name = "HOT_Cheer"; break;
            case Sounds.HOT_CLAW_PICKUP: name = "HOT_Claw_Pickup"; break;
            case Sounds.HOT_CLAW_PUT_DOWN: name = "HOT_Claw_Put_Down"; break;
            case Sounds.HOT_CROWD_CHEER: name = "HOT_Crowd_Cheer"; break;
            case Sounds.HOT_ELEVATOR_DOWN: name = "HOT_Elevator_Down"; break;
            case Sounds.HOT_ELEVATOR_UP: name = "HOT_Elevator_Up"; break;
            // Example of a pair: BOUNCY_FRONT and BOUNCY_REAR are two members with two strings,
            // and neither one falls back to the other.
            case Sounds.HOT_FOX_ITEM_BOUNCY_FRONT: name = "HOT_FOX_ITEM_BOUNCY_FRONT"; break;
            case Sounds.HOT_FOX_ITEM_BOUNCY_REAR: name = "HOT_FOX_ITEM_BOUNCY_REAR"; break;
            case Sounds.HOT_FOX_ITEM_FORMULA: name = "HOT_FOX_ITEM_FORMULA"; break;
            case Sounds.HOT_FOX_ITEM_GLIDER: name = "HOT_FOX_ITEM_GLIDER"; break;
            case Sounds.HOT_FOX_ITEM_GOKART: name = "HOT_FOX_ITEM_GOKART"; break;
            case Sounds.HOT_FOX_ITEM_HAMSTER_FRONT: name = "HOT_FOX_ITEM_HAMSTER_FRONT"; break;
            case Sounds.HOT_FOX_ITEM_HAMSTER_REAR: name = "HOT_FOX_ITEM_HAMSTER_REAR"; break;
            case Sounds.HOT_FOX_ITEM_JET: name = "HOT_FOX_ITEM_JET"; break;
            case Sounds.HOT_FOX_ITEM_MONSTERTRUCK: name = "HOT_FOX_ITEM_MONSTERTRUCK"; break;
            case Sounds.HOT_FOX_ITEM_NITRO: name = "HOT_FOX_ITEM_NITRO"; break;
            case Sounds.HOT_FOX_ITEM_OLD: name = "HOT_FOX_ITEM_OLD"; break;
            case Sounds.HOT_FOX_ITEM_PROPELLER: name = "HOT_FOX_ITEM_PROPELLER"; break;
            case Sounds.HOT_FOX_ITEM_SKIS_FRONT: name = "HOT_FOX_ITEM_SKIS_FRONT"; break;
            case Sounds.HOT_FOX_ITEM_SKIS_REAR: name = "HOT_FOX_ITEM_SKIS_REAR"; break;
            case Sounds.HOT_FOX_ITEM_SPIKY_FRONT: name = "HOT_FOX_ITEM_SPIKY_FRONT"; break;
            case Sounds.HOT_FOX_ITEM_SPIKY_REAR: name = "HOT_FOX_ITEM_SPIKY_REAR"; break;
            case Sounds.HOT_FOX_ITEM_SPRING: name = "HOT_FOX_ITEM_SPRING"; break;
            case Sounds.HOT_FOX_ITEM_SQUARE_FRONT: name = "HOT_FOX_ITEM_SQUARE_FRONT"; break;
            case Sounds.HOT_FOX_ITEM_SQUARE_REAR: name = "HOT_FOX_ITEM_SQUARE_REAR"; break;
            case Sounds.HOT_FOX_ITEM_TABLE: name = "HOT_FOX_ITEM_TABLE"; break;
            case Sounds.HOT_FOX_ITEM_TRACTOR_FRONT: name = "HOT_FOX_ITEM_TRACTOR_FRONT"; break;
            case Sounds.HOT_FOX_ITEM_TRACTOR_REAR: name = "HOT_FOX_ITEM_TRACTOR_REAR"; break;
            case Sounds.HOT_FOX_PLAYERPICKED: name = "HOT_FOX_PLAYERPICKED"; break;
            // HOT_FOX_POINTYHAT is separate from AUCTION_FOX_POINTYHAT and ROCKET_FOX_POINTYHAT,
            // and each group returns its own string.
            case Sounds.HOT_FOX_POINTYHAT: name = "HOT_FOX_POINTYHAT"; break;
            // A two-letter word follows the same rule, giving "HOT_Go".
            case Sounds.HOT_GO: name = "HOT_Go"; break;
            case Sounds.HOT_HEAD_GROUND_IMPACT: name = "HOT_Head_Ground_Impact"; break;
            case Sounds.HOT_HIGHLIGHT_SELECTION: name = "HOT_Highlight_Selection"; break;
            case Sounds.HOT_INS_GARAGE: name = "HOT_INS_GARAGE"; break;
            case Sounds.HOT_INS_GIVE_PARTS: name = "HOT_INS_GIVE_PARTS"; break;
            case Sounds.HOT_INS_HOLD_TO_RACE: name = "HOT_INS_HOLD_TO_RACE"; break;
            case Sounds.HOT_INS_HOWTOWIN: name = "HOT_INS_HOWTOWIN"; break;
            case Sounds.HOT_JEER: name = "HOT_Jeer"; break;
            case Sounds.HOT_LOSING_JEER: name = "HOT_Losing_Jeer"; break;
            case Sounds.HOT_MOTOR_DIESEL: name = "HOT_Motor_Diesel"; break;
            case Sounds.HOT_MOTOR_JET: name = "HOT_Motor_Jet"; break;
            case Sounds.HOT_MOTOR_NORMAL: name = "HOT_Motor_Normal"; break;
            case Sounds.HOT_MOTOR_OLD: name = "HOT_Motor_Old"; break;
            case Sounds.HOT_MUSIC: name = "HOT_Music"; break;
            case Sounds.HOT_ONEBURST: name = "HOT_OneBurst"; break;
            // HOT_PROPELLOR and HOT_FOX_ITEM_PROPELLER are spelled differently, and each string
            // copies its own member's spelling.
            case Sounds.HOT_PROPELLOR: name = "HOT_Propellor"; break;
            case Sounds.HOT_VEHICLE_GROUND_IMPACT: name = "HOT_Vehicle_Ground_Impact"; break;
            case Sounds.HOT_WINNING_CHEER: name = "HOT_Winning_Cheer"; break;
            // Ice group.
            case Sounds.ICE_AMBIENT: name = "ICE_Ambient"; break;
            case Sounds.ICE_BOTTLE_EXPLODE: name = "ICE_Bottle_Explode"; break;
            case Sounds.ICE_BOTTLE_IGNITE: name = "ICE_Bottle_Ignite"; break;
            case Sounds.ICE_BREAK_STACK: name = "ICE_Break_Stack"; break;
            // ICE_BUMP and ICE_STACK_BUMP are separate members, giving "ICE_Bump" and
            // "ICE_Stack_Bump".
            case Sounds.ICE_BUMP: name = "ICE_Bump"; break;
            case Sounds.ICE_BUSH_IMPACT: name = "ICE_Bush_Impact"; break;
            case Sounds.ICE_CLOSE_TO_EDGE: name = "ICE_Close_To_Edge"; break;
            case Sounds.ICE_FALL: name = "ICE_Fall"; break;
            case Sounds.ICE_FOX_INTERRUPT: name = "ICE_FOX_INTERRUPT"; break;
            case Sounds.ICE_FOX_INTRO: name = "ICE_FOX_INTRO"; break;
            case Sounds.ICE_HIT_BOTTOM: name = "ICE_Hit_Bottom"; break;
            // The repeated word is the prefix followed by a capitalised word, giving
            // "ICE_Ice_Crack".
            case Sounds.ICE_ICE_CRACK: name = "ICE_Ice_Crack"; break;
            case Sounds.ICE_ICE_FALL: name = "ICE_Ice_Fall"; break;
            case Sounds.ICE_INS_AIR_BRAKE: name = "ICE_INS_AIR_BRAKE"; break;
            case Sounds.ICE_INS_HOWTOWIN_A: name = "ICE_INS_HOWTOWIN_A"; break;
            case Sounds.ICE_INS_HOWTOWIN_B: name = "ICE_INS_HOWTOWIN_B"; break;
            case Sounds.ICE_INS_JUMP: name = "ICE_INS_JUMP"; break;
            case Sounds.ICE_INTRO_COIN_LANDED: name = "ICE_Intro_Coin_Landed"; break;
            case Sounds.ICE_INTRO_THROW_COIN: name = "ICE_Intro_Throw_Coin"; break;
            case Sounds.ICE_JUMP: name = "ICE_Jump"; break;
            case Sounds.ICE_MAKE_STACK: name = "ICE_Make_Stack"; break;
            case Sounds.ICE_MUSIC: name = "ICE_Music"; break;
            case Sounds.ICE_PLATFORM_BREAK: name = "ICE_Platform_Break"; break;
            case Sounds.ICE_SHRINK_RAY: name = "ICE_Shrink_Ray"; break;
            case Sounds.ICE_STACK_BUMP: name = "ICE_Stack_Bump"; break;
            // ICE_STOMPDOWN and JOG_STOMPDOWN return different strings, each under its own group
            // prefix.
            case Sounds.ICE_STOMPDOWN: name = "ICE_StompDown"; break;
            case Sounds.ICE_TREE_FALL: name = "ICE_Tree_Fall"; break;
            // Jog group. The jump entry below is spelled "Jog_Jump" in mixed case, and the wood
            // door entry ends in a lower-case "door".
            case Sounds.JOG_AMBIENT: name = "JOG_Ambient"; break;
            case Sounds.JOG_DOOROPEN: name = "JOG_DoorOpen"; break;
            // There are three finish-line entries: "JOG_FinishLine" keeps the upper-case prefix,
            // while "Flap_FinishLine" and "Rocket_FinishLine" use a mixed-case prefix.
            case Sounds.JOG_FINISHLINE: name = "JOG_FinishLine"; break;
            case Sounds.JOG_FOX_INTRO: name = "JOG_FOX_INTRO"; break;
            case Sounds.JOG_FOX_SECOND: name = "JOG_FOX_SECOND"; break;
            case Sounds.JOG_INS_AGAIN: name = "JOG_INS_AGAIN"; break;
            case Sounds.JOG_INS_HOWTOWIN: name = "JOG_INS_HOWTOWIN"; break;
            case Sounds.JOG_INS_STACK: name = "JOG_INS_STACK"; break;
            case Sounds.JOG_INS_SWIPE_DOWN: name = "JOG_INS_SWIPE_DOWN"; break;
            // The longest INS member in this group stays fully upper case across all three of its
            // underscores.
            case Sounds.JOG_INS_SWIPE_FOUR_DIRECTIONS: name = "JOG_INS_SWIPE_FOUR_DIRECTIONS"; break;
            case Sounds.JOG_INS_SWIPE_UP: name = "JOG_INS_SWIPE_UP"; break;
            case Sounds.JOG_JUMP: name = "Jog_Jump"; break;
            case Sounds.JOG_MUSIC: name = "JOG_Music"; break;
            case Sounds.JOG_PISTOL: name = "JOG_Pistol"; break;
            case Sounds.JOG_PUSH_FAIL: name = "JOG_Push_Fail"; break;
            case Sounds.JOG_PUSH_SUCCESS: name = "JOG_Push_Success"; break;
            case Sounds.JOG_STOMPDOWN: name = "JOG_StompDown"; break;
            case Sounds.JOG_SWITCH_STEP: name = "JOG_Switch_Step"; break;
            case Sounds.JOG_WOOD_DOOR: name = "JOG_Wood_door"; break;
            // Kings group. The spring trap string ends in a lower-case "trap".
            case Sounds.KINGS_AMBIENT: name = "KINGS_Ambient"; break;
            case Sounds.KINGS_BASEBALL_BAT_HIT: name = "KINGS_Baseball_Bat_Hit"; break;
            case Sounds.KINGS_BASEBALL_BAT_MISS: name = "KINGS_Baseball_Bat_Miss"; break;
            case Sounds.KINGS_BUMP: name = "KINGS_Bump"; break;
            case Sounds.KINGS_CANNON_SHOT: name = "KINGS_Cannon_Shot"; break;
            case Sounds.KINGS_COIN_BEAM: name = "KINGS_Coin_Beam"; break;
            case Sounds.KINGS_ELECTRICHAT: name = "KINGS_ElectricHat"; break;
            // The digits after LAYER stay as they are: "FinalLightWin_Layer02".
            case Sounds.KINGS_FINALLIGHTWIN_LAYER02: name = "KINGS_FinalLightWin_Layer02"; break;
            case Sounds.KINGS_FLAG_ENABLE: name = "KINGS_Flag_Enable"; break;
            case Sounds.KINGS_FOX_INTERRUPT: name = "KINGS_FOX_INTERRUPT"; break;
            case Sounds.KINGS_FOX_INTRO: name = "KINGS_FOX_INTRO"; break;
            case Sounds.KINGS_INS_CANNON: name = "KINGS_INS_CANNON"; break;
            case Sounds.KINGS_INS_CLUB: name = "KINGS_INS_CLUB"; break;
            case Sounds.KINGS_INS_HOWTOWIN: name = "KINGS_INS_HOWTOWIN"; break;
            case Sounds.KINGS_INS_MORE_ON_PLATFORM: name = "KINGS_INS_MORE_ON_PLATFORM"; break;
            case Sounds.KINGS_INS_REMEMBER: name = "KINGS_INS_REMEMBER"; break;
            case Sounds.KINGS_INS_TWO_ON_PLATFORM: name = "KINGS_INS_TWO_ON_PLATFORM"; break;
            // The final ON stays upper case, giving "LightBulbON", not "LightBulbOn".
            case Sounds.KINGS_LIGHTBULBON: name = "KINGS_LightBulbON"; break;
            case Sounds.KINGS_LOADCANNON: name = "KINGS_LoadCannon"; break;
            case Sounds.KINGS_MAGNETIC_HAT: name = "KINGS_Magnetic_Hat"; break;
            case Sounds.KINGS_MUSIC: name = "KINGS_Music"; break;
            case Sounds.KINGS_PLATFORM_DOWN: name = "KINGS_Platform_Down"; break;
            case Sounds.KINGS_PLATFORM_UP: name = "KINGS_Platform_Up"; break;
            case Sounds.KINGS_SPRING_TRAP: name = "KINGS_Spring_trap"; break;
            case Sounds.KINGS_STATICHAT: name = "KINGS_StaticHat"; break;
            case Sounds.KINGS_WIN: name = "KINGS_Win"; break;
            // Lock group.
            case Sounds.LOCK_AMBIENT: name = "LOCK_Ambient"; break;
            case Sounds.LOCK_BOMB_CATCH: name = "LOCK_Bomb_Catch"; break;
            case Sounds.LOCK_BOMB_ENVIRONMENT_HIT: name = "LOCK_Bomb_Environment_Hit"; break;
            case Sounds.LOCK_BOMB_EXPLODE: name = "LOCK_Bomb_Explode"; break;
            case Sounds.LOCK_BOMB_FUSE: name = "LOCK_Bomb_Fuse"; break;
            // PICKUP becomes "PickUp" here, with a capital U, unlike "PickupCoin" in the CHS
            // blocks.
            case Sounds.LOCK_BOMB_PICKUP: name = "LOCK_Bomb_PickUp"; break;
            case Sounds.LOCK_BOMB_THROW: name = "LOCK_Bomb_Throw"; break;
            case Sounds.LOCK_FOX_INTERRUPT: name = "LOCK_FOX_INTERRUPT"; break;
            case Sounds.LOCK_FOX_INTRO: name = "LOCK_FOX_INTRO"; break;
            case Sounds.LOCK_INS_HOWTOWIN_A: name = "LOCK_INS_HOWTOWIN_A"; break;
            case Sounds.LOCK_INS_HOWTOWIN_B: name = "LOCK_INS_HOWTOWIN_B"; break;
            case Sounds.LOCK_INS_MERGE: name = "LOCK_INS_MERGE"; break;
            case Sounds.LOCK_INS_REAL: name = "LOCK_INS_REAL"; break;
            case Sounds.LOCK_INS_THROW: name = "LOCK_INS_THROW"; break;
            case Sounds.LOCK_RIDINGHORSE: name = "LOCK_RidingHorse"; break;
            // The tutorial explosion is a separate string from "LOCK_Bomb_Explode" above.
            case Sounds.LOCK_TUTORIAL_BOMB_EXPLODE: name = "LOCK_Tutorial_Bomb_Explode"; break;
            // Pass group. It sits apart from the CHU "Pass_Bomb" entry, which has its own case.
            case Sounds.PASS_BOMB_THROW: name = "PASS_Bomb_Throw"; break;
            case Sounds.PASS_FOX_DIDNT_PASS_BOMB: name = "PASS_FOX_DIDNT_PASS_BOMB"; break;
            case Sounds.PASS_INS_BUTTON_A: name = "PASS_INS_BUTTON_A"; break;
            case Sounds.PASS_INS_HOWTOWIN: name = "PASS_INS_HOWTOWIN"; break;
            // This clip name has no group prefix at all.
            case Sounds.PLAYERELIMINATION: name = "PlayerElimination"; break;
            // Prison group. The drumroll has a separate "end" clip whose string ends in a
            // lower-case "end".
            case Sounds.PRISON_ANVILDROP: name = "PRISON_AnvilDrop"; break;
            case Sounds.PRISON_DRUMROLL: name = "PRISON_Drumroll"; break;
            case Sounds.PRISON_DRUMROLL_END: name = "PRISON_Drumroll_end"; break;
            case Sounds.PRISON_FOX_CUT: name = "PRISON_FOX_CUT"; break;
            case Sounds.PRISON_FOX_HOLDING: name = "PRISON_FOX_HOLDING"; break;
            case Sounds.PRISON_FOX_INTRO: name = "PRISON_FOX_INTRO"; break;
            case Sounds.PRISON_FOX_OUTRO1WINNER: name = "PRISON_FOX_OUTRO1WINNER"; break;
            // The outro varies with the number of winners: one, two or none. Each count maps to
            // its own clip.
            case Sounds.PRISON_FOX_OUTRO2WINNERS: name = "PRISON_FOX_OUTRO2WINNERS"; break;
            case Sounds.PRISON_FOX_OUTRONOWINNERS: name = "PRISON_FOX_OUTRONOWINNERS"; break;
            case Sounds.PRISON_INS_DECIDE: name = "PRISON_INS_DECIDE"; break;
            case Sounds.PRISON_INS_HOLD: name = "PRISON_INS_HOLD"; break;
            case Sounds.PRISON_INS_HOWTOWIN_A: name = "PRISON_INS_HOWTOWIN_A"; break;
            case Sounds.PRISON_INS_HOWTOWIN_B: name = "PRISON_INS_HOWTOWIN_B"; break;
            case Sounds.PRISON_INS_HOWTOWIN_C: name = "PRISON_INS_HOWTOWIN_C"; break;
            // ROPECUT becomes "RopeCut", with one capital per word.
            case Sounds.PRISON_ROPECUT: name = "PRISON_RopeCut"; break;
            case Sounds.PRISON_SQUEEZED: name = "PRISON_Squeezed"; break;
            // This member and its string both use the spelling PSUCHO, which differs from the
            // PSYCHO entries that follow. The string must match the clip exactly as spelled.
            case Sounds.PSUCHO_CLIENT_BUZZ: name = "PSUCHO_CLIENT_Buzz"; break;
            // From this entry on, the group uses PSYCHO with a Y, both in the members and in the
            // strings.
            case Sounds.PSYCHO_ALMOST_HIT: name = "PSYCHO_Almost_Hit"; break;
            case Sounds.PSYCHO_DONUT_EXPLOSION: name = "PSYCHO_Donut_Explosion"; break;
            case Sounds.PSYCHO_DONUT_LOST: name = "PSYCHO_Donut_Lost"; break;
            case Sounds.PSYCHO_DONUT_PICKUP: name = "PSYCHO_Donut_Pickup"; break;
            case Sounds.PSYCHO_DONUT_TRANSFER: name = "PSYCHO_Donut_Transfer"; break;
            case Sounds.PSYCHO_FOX_INTERRUPT: name = "PSYCHO_FOX_INTERRUPT"; break;
            case Sounds.PSYCHO_FOX_INTRO: name = "PSYCHO_FOX_INTRO"; break;
            case Sounds.PSYCHO_GLOVE_HIT: name = "PSYCHO_Glove_Hit"; break;
            case Sounds.PSYCHO_INS_EXPLOSIVE_DONUT: name = "PSYCHO_INS_EXPLOSIVE_DONUT"; break;
            case Sounds.PSYCHO_INS_GET_RID_OF_DONUT: name = "PSYCHO_INS_GET_RID_OF_DONUT"; break;
            case Sounds.PSYCHO_INS_GREEN: name = "PSYCHO_INS_GREEN"; break;
            case Sounds.PSYCHO_INS_GREEN_DONUT: name = "PSYCHO_INS_GREEN_DONUT"; break;
            case Sounds.PSYCHO_INS_HOWTOWIN: name = "PSYCHO_INS_HOWTOWIN"; break;
            case Sounds.PSYCHO_INS_ROUNDS: name = "PSYCHO_INS_ROUNDS"; break;
            case Sounds.PSYCHO_INS_SWING: name = "PSYCHO_INS_SWING"; break;
            case Sounds.PSYCHO_LANCESWING: name = "PSYCHO_LanceSwing"; break;
            case Sounds.PSYCHO_PLAYER_HIT: name = "PSYCHO_Player_Hit"; break;
            // Result announcements. The FAV_ANNOUNCE, FAV_SPEC, MISSIONFAILURE, MISSIONSUCCESS,
            // MISSIONSUCCESSSAMEWINNER and WIN sets each cover the same thirteen characters.
            case Sounds.RESULT_FOX_DRAW: name = "RESULT_FOX_DRAW"; break;
            case Sounds.RESULT_FOX_FAV_ANNOUNCE_BABOON: name = "RESULT_FOX_FAV_ANNOUNCE_BABOON"; break;
            case Sounds.RESULT_FOX_FAV_ANNOUNCE_CHICKEN: name = "RESULT_FOX_FAV_ANNOUNCE_CHICKEN"; break;
            case Sounds.RESULT_FOX_FAV_ANNOUNCE_COW: name = "RESULT_FOX_FAV_ANNOUNCE_COW"; break;
            case Sounds.RESULT_FOX_FAV_ANNOUNCE_CROCODILE: name = "RESULT_FOX_FAV_ANNOUNCE_CROCODILE"; break;
            case Sounds.RESULT_FOX_FAV_ANNOUNCE_DUMMY: name = "RESULT_FOX_FAV_ANNOUNCE_DUMMY"; break;
            case Sounds.RESULT_FOX_FAV_ANNOUNCE_ELEPHANT: name = "RESULT_FOX_FAV_ANNOUNCE_ELEPHANT"; break;
            case Sounds.RESULT_FOX_FAV_ANNOUNCE_ELK: name = "RESULT_FOX_FAV_ANNOUNCE_ELK"; break;
            case Sounds.RESULT_FOX_FAV_ANNOUNCE_GIRAFFE: name = "RESULT_FOX_FAV_ANNOUNCE_GIRAFFE"; break;
            case Sounds.RESULT_FOX_FAV_ANNOUNCE_HORSE: name = "RESULT_FOX_FAV_ANNOUNCE_HORSE"; break;
            case Sounds.RESULT_FOX_FAV_ANNOUNCE_HOUND: name = "RESULT_FOX_FAV_ANNOUNCE_HOUND"; break;
            case Sounds.RESULT_FOX_FAV_ANNOUNCE_PIG: name = "RESULT_FOX_FAV_ANNOUNCE_PIG"; break;
            case Sounds.RESULT_FOX_FAV_ANNOUNCE_PLATYPUS: name = "RESULT_FOX_FAV_ANNOUNCE_PLATYPUS"; break;
            case Sounds.RESULT_FOX_FAV_ANNOUNCE_RHINO: name = "RESULT_FOX_FAV_ANNOUNCE_RHINO"; break;
            // Favourite lines per mode. Some modes also have a _B variant, and a B variant needs
            // its own case.
            case Sounds.RESULT_FOX_FAV_BIKE: name = "RESULT_FOX_FAV_BIKE"; break;
            case Sounds.RESULT_FOX_FAV_BOUNCY: name = "RESULT_FOX_FAV_BOUNCY"; break;
            case Sounds.RESULT_FOX_FAV_CHAIR: name = "RESULT_FOX_FAV_CHAIR"; break;
            case Sounds.RESULT_FOX_FAV_CHAIR_B: name = "RESULT_FOX_FAV_CHAIR_B"; break;
            case Sounds.RESULT_FOX_FAV_CHU: name = "RESULT_FOX_FAV_CHU"; break;
            // FAV_DUMMY is a separate member from FAV_ANNOUNCE_DUMMY and FAV_SPEC_DUMMY, and each
            // of the three returns its own string.
            case Sounds.RESULT_FOX_FAV_DUMMY: name = "RESULT_FOX_FAV_DUMMY"; break;
            case Sounds.RESULT_FOX_FAV_FLAP: name = "RESULT_FOX_FAV_FLAP"; break;
            // GEN_A, GEN_B and GEN_C are three separate members, each with its own string.
            case Sounds.RESULT_FOX_FAV_GEN_A: name = "RESULT_FOX_FAV_GEN_A"; break;
            case Sounds.RESULT_FOX_FAV_GEN_B: name = "RESULT_FOX_FAV_GEN_B"; break;
            case Sounds.RESULT_FOX_FAV_GEN_C: name = "RESULT_FOX_FAV_GEN_C"; break;
            case Sounds.RESULT_FOX_FAV_HEAVY: name = "RESULT_FOX_FAV_HEAVY"; break;
            case Sounds.RESULT_FOX_FAV_HEAVY_B: name = "RESULT_FOX_FAV_HEAVY_B"; break;
            case Sounds.RESULT_FOX_FAV_HOT: name = "RESULT_FOX_FAV_HOT"; break;
            case Sounds.RESULT_FOX_FAV_HOT_B: name = "RESULT_FOX_FAV_HOT_B"; break;
            case Sounds.RESULT_FOX_FAV_ICE: name = "RESULT_FOX_FAV_ICE"; break;
            case Sounds.RESULT_FOX_FAV_JOG: name = "RESULT_FOX_FAV_JOG"; break;
            case Sounds.RESULT_FOX_FAV_KINGS: name = "RESULT_FOX_FAV_KINGS"; break;
            case Sounds.RESULT_FOX_FAV_LOCK: name = "RESULT_FOX_FAV_LOCK"; break;
            case Sounds.RESULT_FOX_FAV_PSYCHO: name = "RESULT_FOX_FAV_PSYCHO"; break;
            case Sounds.RESULT_FOX_FAV_ROCKET: name = "RESULT_FOX_FAV_ROCKET"; break;
            case Sounds.RESULT_FOX_FAV_ROCKET_B: name = "RESULT_FOX_FAV_ROCKET_B"; break;
            // SPEC sorts after ROCKET_B, which is why the per-character SPEC run begins here
            // rather than next to the ANNOUNCE run.
            case Sounds.RESULT_FOX_FAV_SPEC_BABOON: name = "RESULT_FOX_FAV_SPEC_BABOON"; break;
            case Sounds.RESULT_FOX_FAV_SPEC_CHICKEN: name = "RESULT_FOX_FAV_SPEC_CHICKEN"; break;
            case Sounds.RESULT_FOX_FAV_SPEC_COW: name = "RESULT_FOX_FAV_SPEC_COW"; break;
            case Sounds.RESULT_FOX_FAV_SPEC_CROCODILE: name = "RESULT_FOX_FAV_SPEC_CROCODILE"; break;
            case Sounds.RESULT_FOX_FAV_SPEC_DUMMY: name = "RESULT_FOX_FAV_SPEC_DUMMY"; break;
            case Sounds.RESULT_FOX_FAV_SPEC_ELEPHANT: name = "RESULT_FOX_FAV_SPEC_ELEPHANT"; break;
            case Sounds.RESULT_FOX_FAV_SPEC_ELK: name = "RESULT_FOX_FAV_SPEC_ELK"; break;
            case Sounds.RESULT_FOX_FAV_SPEC_GIRAFFE: name = "RESULT_FOX_FAV_SPEC_GIRAFFE"; break;
            case Sounds.RESULT_FOX_FAV_SPEC_HORSE: name = "RESULT_FOX_FAV_SPEC_HORSE"; break;
            case Sounds.RESULT_FOX_FAV_SPEC_HOUND: name = "RESULT_FOX_FAV_SPEC_HOUND"; break;
            case Sounds.RESULT_FOX_FAV_SPEC_PIG: name = "RESULT_FOX_FAV_SPEC_PIG"; break;
            case Sounds.RESULT_FOX_FAV_SPEC_PLATYPUS: name = "RESULT_FOX_FAV_SPEC_PLATYPUS"; break;
            case Sounds.RESULT_FOX_FAV_SPEC_RHINO: name = "RESULT_FOX_FAV_SPEC_RHINO"; break;
            case Sounds.RESULT_FOX_FAV_TRAPPY: name = "RESULT_FOX_FAV_TRAPPY"; break;
            // A single shared failure line for the same-winner case. Success, by contrast, has a
            // same-winner line for every character.
            case Sounds.RESULT_FOX_MISSIONFAILSAMEWINNER: name = "RESULT_FOX_MISSIONFAILSAMEWINNER"; break;
            case Sounds.RESULT_FOX_MISSIONFAILURE_BABOON: name = "RESULT_FOX_MISSIONFAILURE_BABOON"; break;
            case Sounds.RESULT_FOX_MISSIONFAILURE_CHICKEN: name = "RESULT_FOX_MISSIONFAILURE_CHICKEN"; break;
            case Sounds.RESULT_FOX_MISSIONFAILURE_COW: name = "RESULT_FOX_MISSIONFAILURE_COW"; break;
            case Sounds.RESULT_FOX_MISSIONFAILURE_CROCODILE: name = "RESULT_FOX_MISSIONFAILURE_CROCODILE"; break;
            case Sounds.RESULT_FOX_MISSIONFAILURE_DUMMY: name = "RESULT_FOX_MISSIONFAILURE_DUMMY"; break;
            case Sounds.RESULT_FOX_MISSIONFAILURE_ELEPHANT: name = "RESULT_FOX_MISSIONFAILURE_ELEPHANT"; break;
            case Sounds.RESULT_FOX_MISSIONFAILURE_ELK: name = "RESULT_FOX_MISSIONFAILURE_ELK"; break;
            case Sounds.RESULT_FOX_MISSIONFAILURE_GIRAFFE: name = "RESULT_FOX_MISSIONFAILURE_GIRAFFE"; break;
            case Sounds.RESULT_FOX_MISSIONFAILURE_HORSE: name = "RESULT_FOX_MISSIONFAILURE_HORSE"; break;
            case Sounds.RESULT_FOX_MISSIONFAILURE_HOUND: name = "RESULT_FOX_MISSIONFAILURE_HOUND"; break;
            case Sounds.RESULT_FOX_MISSIONFAILURE_PIG: name = "RESULT_FOX_MISSIONFAILURE_PIG"; break;
            case Sounds.RESULT_FOX_MISSIONFAILURE_PLATYPUS: name = "RESULT_FOX_MISSIONFAILURE_PLATYPUS"; break;
            case Sounds.RESULT_FOX_MISSIONFAILURE_RHINO: name = "RESULT_FOX_MISSIONFAILURE_RHINO"; break;
            // Success lines follow the same thirteen-character order as the failure lines above.
            case Sounds.RESULT_FOX_MISSIONSUCCESS_BABOON: name = "RESULT_FOX_MISSIONSUCCESS_BABOON"; break;
            case Sounds.RESULT_FOX_MISSIONSUCCESS_CHICKEN: name = "RESULT_FOX_MISSIONSUCCESS_CHICKEN"; break;
            case Sounds.RESULT_FOX_MISSIONSUCCESS_COW: name = "RESULT_FOX_MISSIONSUCCESS_COW"; break;
            case Sounds.RESULT_FOX_MISSIONSUCCESS_CROCODILE: name = "RESULT_FOX_MISSIONSUCCESS_CROCODILE"; break;
            case Sounds.RESULT_FOX_MISSIONSUCCESS_DUMMY: name = "RESULT_FOX_MISSIONSUCCESS_DUMMY"; break;
            case Sounds.RESULT_FOX_MISSIONSUCCESS_ELEPHANT: name = "RESULT_FOX_MISSIONSUCCESS_ELEPHANT"; break;
            case Sounds.RESULT_FOX_MISSIONSUCCESS_ELK: name = "RESULT_FOX_MISSIONSUCCESS_ELK"; break;
            case Sounds.RESULT_FOX_MISSIONSUCCESS_GIRAFFE: name = "RESULT_FOX_MISSIONSUCCESS_GIRAFFE"; break;
            case Sounds.RESULT_FOX_MISSIONSUCCESS_HORSE: name = "RESULT_FOX_MISSIONSUCCESS_HORSE"; break;
            case Sounds.RESULT_FOX_MISSIONSUCCESS_HOUND: name = "RESULT_FOX_MISSIONSUCCESS_HOUND"; break;
            case Sounds.RESULT_FOX_MISSIONSUCCESS_PIG: name = "RESULT_FOX_MISSIONSUCCESS_PIG"; break;
            case Sounds.RESULT_FOX_MISSIONSUCCESS_PLATYPUS: name = "RESULT_FOX_MISSIONSUCCESS_PLATYPUS"; break;
            case Sounds.RESULT_FOX_MISSIONSUCCESS_RHINO: name = "RESULT_FOX_MISSIONSUCCESS_RHINO"; break;
            // The member contains three S's in a row where SUCCESS meets SAME, and the string
            // repeats them exactly.
            case Sounds.RESULT_FOX_MISSIONSUCCESSSAMEWINNER_BABOON: name = "RESULT_FOX_MISSIONSUCCESSSAMEWINNER_BABOON"; break;
            case Sounds.RESULT_FOX_MISSIONSUCCESSSAMEWINNER_CHICKEN: name = "RESULT_FOX_MISSIONSUCCESSSAMEWINNER_CHICKEN"; break;
            case Sounds.RESULT_FOX_MISSIONSUCCESSSAMEWINNER_COW: name = "RESULT_FOX_MISSIONSUCCESSSAMEWINNER_COW"; break;
            case Sounds.RESULT_FOX_MISSIONSUCCESSSAMEWINNER_CROCODILE: name = "RESULT_FOX_MISSIONSUCCESSSAMEWINNER_CROCODILE"; break;
            case Sounds.RESULT_FOX_MISSIONSUCCESSSAMEWINNER_DUMMY: name = "RESULT_FOX_MISSIONSUCCESSSAMEWINNER_DUMMY"; break;
            case Sounds.RESULT_FOX_MISSIONSUCCESSSAMEWINNER_ELEPHANT: name = "RESULT_FOX_MISSIONSUCCESSSAMEWINNER_ELEPHANT"; break;
            case Sounds.RESULT_FOX_MISSIONSUCCESSSAMEWINNER_ELK: name = "RESULT_FOX_MISSIONSUCCESSSAMEWINNER_ELK"; break;
            case Sounds.RESULT_FOX_MISSIONSUCCESSSAMEWINNER_GIRAFFE: name = "RESULT_FOX_MISSIONSUCCESSSAMEWINNER_GIRAFFE"; break;
            case Sounds.RESULT_FOX_MISSIONSUCCESSSAMEWINNER_HORSE: name = "RESULT_FOX_MISSIONSUCCESSSAMEWINNER_HORSE"; break;
            case Sounds.RESULT_FOX_MISSIONSUCCESSSAMEWINNER_HOUND: name = "RESULT_FOX_MISSIONSUCCESSSAMEWINNER_HOUND"; break;
            case Sounds.RESULT_FOX_MISSIONSUCCESSSAMEWINNER_PIG: name = "RESULT_FOX_MISSIONSUCCESSSAMEWINNER_PIG"; break;
            case Sounds.RESULT_FOX_MISSIONSUCCESSSAMEWINNER_PLATYPUS: name = "RESULT_FOX_MISSIONSUCCESSSAMEWINNER_PLATYPUS"; break;
            case Sounds.RESULT_FOX_MISSIONSUCCESSSAMEWINNER_RHINO: name = "RESULT_FOX_MISSIONSUCCESSSAMEWINNER_RHINO"; break;
            // The WIN set closes the RESULT group with the same thirteen characters in the same
            // order.
            case Sounds.RESULT_FOX_WIN_BABOON: name = "RESULT_FOX_WIN_BABOON"; break;
            case Sounds.RESULT_FOX_WIN_CHICKEN: name = "RESULT_FOX_WIN_CHICKEN"; break;
            case Sounds.RESULT_FOX_WIN_COW: name = "RESULT_FOX_WIN_COW"; break;
            case Sounds.RESULT_FOX_WIN_CROCODILE: name = "RESULT_FOX_WIN_CROCODILE"; break;
            case Sounds.RESULT_FOX_WIN_DUMMY: name = "RESULT_FOX_WIN_DUMMY"; break;
            case Sounds.RESULT_FOX_WIN_ELEPHANT: name = "RESULT_FOX_WIN_ELEPHANT"; break;
            case Sounds.RESULT_FOX_WIN_ELK: name = "RESULT_FOX_WIN_ELK"; break;
            case Sounds.RESULT_FOX_WIN_GIRAFFE: name = "RESULT_FOX_WIN_GIRAFFE"; break;
            case Sounds.RESULT_FOX_WIN_HORSE: name = "RESULT_FOX_WIN_HORSE"; break;
            case Sounds.RESULT_FOX_WIN_HOUND: name = "RESULT_FOX_WIN_HOUND"; break;
            case Sounds.RESULT_FOX_WIN_PIG: name = "RESULT_FOX_WIN_PIG"; break;
            case Sounds.RESULT_FOX_WIN_PLATYPUS: name = "RESULT_FOX_WIN_PLATYPUS"; break;
            case Sounds.RESULT_FOX_WIN_RHINO: name = "RESULT_FOX_WIN_RHINO"; break;
            // Rocket group. The finish line and jet strings start with "Rocket_" in mixed case,
            // while the rest of the group uses "ROCKET_".
            case Sounds.ROCKET_AMBIENT: name = "ROCKET_Ambient"; break;
            case Sounds.ROCKET_ANCHOR: name = "ROCKET_Anchor"; break;
            case Sounds.ROCKET_ANVILHAMMER: name = "ROCKET_AnvilHammer"; break;
            case Sounds.ROCKET_BOOMBOX: name = "ROCKET_BoomBox"; break;
            case Sounds.ROCKET_BUBBLETHRUSTER: name = "ROCKET_BubbleThruster"; break;
            case Sounds.ROCKET_DRONE: name = "ROCKET_Drone"; break;
            // DROPITEM becomes "Dropitem", with a lower-case i.
            case Sounds.ROCKET_DRONE_DROPITEM: name = "ROCKET_Drone_Dropitem"; break;
            case Sounds.ROCKET_FINISHLINE: name = "Rocket_FinishLine"; break;
            case Sounds.ROCKET_FOAMFINGER: name = "ROCKET_FoamFinger"; break;
            case Sounds.ROCKET_FOX_ITEM_ANCHOR: name = "ROCKET_FOX_ITEM_ANCHOR"; break;
            case Sounds.ROCKET_FOX_ITEM_ANVIL: name = "ROCKET_FOX_ITEM_ANVIL"; break;
            case Sounds.ROCKET_FOX_ITEM_BASSBOX: name = "ROCKET_FOX_ITEM_BASSBOX"; break;
            case Sounds.ROCKET_FOX_ITEM_BEACHCHAIR: name = "ROCKET_FOX_ITEM_BEACHCHAIR"; break;
            case Sounds.ROCKET_FOX_ITEM_BUBBLE: name = "ROCKET_FOX_ITEM_BUBBLE"; break;
            case Sounds.ROCKET_FOX_ITEM_COUCH: name = "ROCKET_FOX_ITEM_COUCH"; break;
            case Sounds.ROCKET_FOX_ITEM_FINGER: name = "ROCKET_FOX_ITEM_FINGER"; break;
            case Sounds.ROCKET_FOX_ITEM_GRANDPAS: name = "ROCKET_FOX_ITEM_GRANDPAS"; break;
            case Sounds.ROCKET_FOX_ITEM_HAMMER: name = "ROCKET_FOX_ITEM_HAMMER"; break;
            case Sounds.ROCKET_FOX_ITEM_HARDTOSTOP: name = "ROCKET_FOX_ITEM_HARDTOSTOP"; break;
            case Sounds.ROCKET_FOX_ITEM_LADDER: name = "ROCKET_FOX_ITEM_LADDER"; break;
            case Sounds.ROCKET_FOX_ITEM_POCKETSTAR: name = "ROCKET_FOX_ITEM_POCKETSTAR"; break;
            case Sounds.ROCKET_FOX_ITEM_SUPERJET: name = "ROCKET_FOX_ITEM_SUPERJET"; break;
            case Sounds.ROCKET_FOX_ITEM_TRACTOR: name = "ROCKET_FOX_ITEM_TRACTOR"; break;
            case Sounds.ROCKET_FOX_ITEM_ZAPPER: name = "ROCKET_FOX_ITEM_ZAPPER"; break;
            case Sounds.ROCKET_FOX_PLAYERPICKED: name = "ROCKET_FOX_PLAYERPICKED"; break;
            case Sounds.ROCKET_FOX_POINTYHAT: name = "ROCKET_FOX_POINTYHAT"; break;
            case Sounds.ROCKET_GATESOPENED: name = "ROCKET_GatesOpened"; break;
            case Sounds.ROCKET_GATESOPENING: name = "ROCKET_GatesOpening"; break;
            case Sounds.ROCKET_INS_BUTTON: name = "ROCKET_INS_BUTTON"; break;
            case Sounds.ROCKET_INS_FIGHT: name = "ROCKET_INS_FIGHT"; break;
            case Sounds.ROCKET_INS_FREEZERAY: name = "ROCKET_INS_FREEZERAY"; break;
            case Sounds.ROCKET_INS_GIVING_PARTS: name = "ROCKET_INS_GIVING_PARTS"; break;
            case Sounds.ROCKET_INS_HOWTOWIN: name = "ROCKET_INS_HOWTOWIN"; break;
            // This member ends in HOWTOWINB with no underscore before the B, unlike
            // CHU_INS_HOWTOWIN_B. This switch has no case for ROCKET_INS_HOWTOWIN_B.
            case Sounds.ROCKET_INS_HOWTOWINB: name = "ROCKET_INS_HOWTOWINB"; break;
            case Sounds.ROCKET_INS_RACE: name = "ROCKET_INS_RACE"; break;
            case Sounds.ROCKET_INS_TILT: name = "ROCKET_INS_TILT"; break;
            case Sounds.ROCKET_JET: name = "Rocket_Jet"; break;
            case Sounds.ROCKET_LASERSDISAPPEAR: name = "ROCKET_LasersDisappear"; break;
            case Sounds.ROCKET_MUSIC: name = "ROCKET_Music"; break;
            case Sounds.ROCKET_NOITEMHIT: name = "ROCKET_NoItemHit"; break;
            case Sounds.ROCKET_TOUCHINGLASERS: name = "ROCKET_TouchingLasers"; break;
            // Secret group, covering phone call connect and disconnect sounds.
            case Sounds.SECRET_BOARDPULLDOWN: name = "SECRET_BoardPullDown"; break;
            case Sounds.SECRET_CONNECT_CALL: name = "SECRET_Connect_Call"; break;
            case Sounds.SECRET_DISCONNECT_CALL: name = "SECRET_Disconnect_Call"; break;
            // SECRET_FOX is the only fox line in this group, and it is fully upper case.
            case Sounds.SECRET_FOX: name = "SECRET_FOX"; break;
            case Sounds.SECRET_RINGING_PHONE: name = "SECRET_Ringing_Phone"; break;
            // Trappy group. The music entry below starts with "Trappy_" in mixed case.
            case Sounds.TRAPPY_AMBIENT: name = "TRAPPY_Ambient"; break;
            case Sounds.TRAPPY_BOTTLEROCKET: name = "TRAPPY_BottleRocket"; break;
            case Sounds.TRAPPY_DIZZY: name = "TRAPPY_Dizzy"; break;
            case Sounds.TRAPPY_FOX_INTERRUPT: name = "TRAPPY_FOX_INTERRUPT"; break;
            case Sounds.TRAPPY_FOX_INTRO: name = "TRAPPY_FOX_INTRO"; break;
            case Sounds.TRAPPY_GROUNDIMPACT: name = "TRAPPY_GroundImpact"; break;
            case Sounds.TRAPPY_HITGROUNDDIZZY: name = "TRAPPY_HitGroundDizzy"; break;
            case Sounds.TRAPPY_INS_HOWTOWIN: name = "TRAPPY_INS_HOWTOWIN"; break;
            case Sounds.TRAPPY_INS_MINE: name = "TRAPPY_INS_MINE"; break;
            case Sounds.TRAPPY_INS_MOVE: name = "TRAPPY_INS_MOVE"; break;
            case Sounds.TRAPPY_INS_PUSH: name = "TRAPPY_INS_PUSH"; break;
            case Sounds.TRAPPY_INS_PUSH_TO_TRAP: name = "TRAPPY_INS_PUSH_TO_TRAP"; break;
            case Sounds.TRAPPY_LAND: name = "TRAPPY_Land"; break;
            case Sounds.TRAPPY_MINEWARNING: name = "TRAPPY_MineWarning"; break;
            case Sounds.TRAPPY_MUSIC: name = "Trappy_Music"; break;
            case Sounds.TRAPPY_PLAYERPUSH: name = "TRAPPY_PlayerPush"; break;
            case Sounds.TRAPPY_SPRING: name = "TRAPPY_Spring"; break;
            // UNI and UNIPSYCHO are separate prefixes, and the music string is in mixed case
            // ("UniPsycho_Music").
            case Sounds.UNI_AMBIENT: name = "UNI_Ambient"; break;
            case Sounds.UNIPSYCHO_MUSIC: name = "UniPsycho_Music"; break;
            // Walk group. Effects use "Walk_" in mixed case, while fox intro lines exist for each
            // mode and stay fully upper case.
            case Sounds.WALK_CLAP: name = "Walk_Clap"; break;
            case Sounds.WALK_FLAPPYARMS: name = "Walk_FlappyArms"; break;
            case Sounds.WALK_FOX_INTRO_BIKE: name = "WALK_FOX_INTRO_BIKE"; break;
            case Sounds.WALK_FOX_INTRO_BOUNCY: name = "WALK_FOX_INTRO_BOUNCY"; break;
            // The walk intro uses the singular CHAIR, while the final group uses CHAIRS.
            case Sounds.WALK_FOX_INTRO_CHAIR: name = "WALK_FOX_INTRO_CHAIR"; break;
            case Sounds.WALK_FOX_INTRO_CHU: name = "WALK_FOX_INTRO_CHU"; break;
            case Sounds.WALK_FOX_INTRO_DUMMY: name = "WALK_FOX_INTRO_DUMMY"; break;
            case Sounds.WALK_FOX_INTRO_FINAL: name = "WALK_FOX_INTRO_FINAL"; break;
            // FINAL_CROWN is a separate intro line from the plain FINAL one above it.
            case Sounds.WALK_FOX_INTRO_FINAL_CROWN: name = "WALK_FOX_INTRO_FINAL_CROWN"; break;
            case Sounds.WALK_FOX_INTRO_FLAP: name = "WALK_FOX_INTRO_FLAP"; break;
            case Sounds.WALK_FOX_INTRO_HEAVY: name = "WALK_FOX_INTRO_HEAVY"; break;
            case Sounds.WALK_FOX_INTRO_HOT: name = "WALK_FOX_INTRO_HOT"; break;
            case Sounds.WALK_FOX_INTRO_ICE: name = "WALK_FOX_INTRO_ICE"; break;
            case Sounds.WALK_FOX_INTRO_JOG: name = "WALK_FOX_INTRO_JOG"; break;
            case Sounds.WALK_FOX_INTRO_KINGS: name = "WALK_FOX_INTRO_KINGS"; break;
            case Sounds.WALK_FOX_INTRO_LOCK: name = "WALK_FOX_INTRO_LOCK"; break;
            case Sounds.WALK_FOX_INTRO_PSYCHO: name = "WALK_FOX_INTRO_PSYCHO"; break;
            case Sounds.WALK_FOX_INTRO_ROCKET: name = "WALK_FOX_INTRO_ROCKET"; break;
            case Sounds.WALK_FOX_INTRO_TRAPPY: name = "WALK_FOX_INTRO_TRAPPY"; break;
            case Sounds.WALK_FOX_WAITING: name = "WALK_FOX_WAITING"; break;
            case Sounds.WALK_MUSIC: name = "Walk_Music"; break;
            case Sounds.WALK_SHAKE: name = "Walk_Shake"; break;
            case Sounds.WALK_SLAP: name = "Walk_Slap"; break;
            // The walking loop keeps the upper-case prefix, "WALK_Walking", while the other walk
            // effects use "Walk_".
            case Sounds.WALK_WALKING: name = "WALK_Walking"; break;
        }
        // Returns null when the switch matched nothing, and otherwise the exact clip name string.
        return name;
    }
   
}
