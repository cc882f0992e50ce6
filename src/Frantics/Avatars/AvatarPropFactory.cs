/*
 * Looks up prop prefabs by ID and tracks which avatar props are unlocked, as a bit mask in
 * ServerPrefs.Instance.UnlockedCustomizationItems. Queries walk every AvatarProps value, skip
 * Highest (and also 0 for locked and random picks), and test each value against the mask. Random
 * helpers pick uniformly from those lists and return None when a list is empty. GetNextLockedProp
 * consults m_UnlockOrder first. The context-menu methods log, lock or unlock props from the
 * inspector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Frantics.PELLERIXGameAnalytics;

namespace Frantics.Avatars {
    public class AvatarPropFactory : MonoBehaviour {
        [Serializable]
        public struct PropPrefab {
            public AvatarProps  PropId;
            public GameObject   Prefab;
            public float        Chance;
        }

        [SerializeField]
        PropPrefab[]            m_PropPrefabs;

        [SerializeField]
        AvatarProps[]           m_UnlockOrder;

        public PropPrefab GetProp( AvatarProps propId ) {
            // FirstOrDefault on a struct array returns a default PropPrefab with a null Prefab and
            // Chance 0 when nothing matches, so check Prefab before use.
            return m_PropPrefabs.FirstOrDefault( p => p.PropId == propId );
        }

        public void UnlockProp( AvatarProps prop ) {
            if (!IsPropUnlocked( prop )) {
                // The reward event goes out only on the first unlock, while the mask is OR-ed and
                // saved on every call.
                WWSGAHelper.SendReward( "PROP_" + prop.ToString() );
            }

            // OR keeps earlier unlocks: mask 0b0101 with prop 0b0010 gives 0b0111.
            ServerPrefs.Instance.UnlockedCustomizationItems |= (int)prop;
            ServerPrefs.Instance.Save();
        }

        public bool IsPropUnlocked( AvatarProps prop ) {
            // Zero would test false anyway; Highest is reported locked even if its bits are set in
            // the mask.
            if (prop == AvatarProps.Highest || prop == 0) {
                return false;
            }

            AvatarProps p = (AvatarProps)ServerPrefs.Instance.UnlockedCustomizationItems;

            // Any shared bit counts, so for a combined flag value one unlocked bit is enough to
            // return true.
            return ( p & prop ) != 0;
        }

        public List<AvatarProps> GetAllUnlockedProps() {
            List<AvatarProps> unlocked = new List<AvatarProps>();

            AvatarProps p = (AvatarProps)ServerPrefs.Instance.UnlockedCustomizationItems;

            // Zero is not skipped here, but 0 & p is always 0, so it never enters the list.
            foreach( var prop in Enum.GetValues( typeof(AvatarProps) ) ) {
                if( ( AvatarProps ) prop == AvatarProps.Highest ) {
                    continue;
                }

                if( ( p & (AvatarProps)prop ) != 0 ) {
                    unlocked.Add( (AvatarProps)prop );
                }
            }

            return unlocked;
        }

        public AvatarProps GetRandomUnlockedProp() {
            List<AvatarProps> unlocked = GetAllUnlockedProps();

            // Random.Range with int arguments excludes the maximum, so indices run from 0 to
            // Count-1.
            if( unlocked.Count == 0 ) return AvatarProps.None;

            return unlocked[UnityEngine.Random.Range( 0, unlocked.Count )];
        }

        public List<AvatarProps> GetAllLockedProps() {
            List<AvatarProps> locked = new List<AvatarProps>();

            AvatarProps p = (AvatarProps)ServerPrefs.Instance.UnlockedCustomizationItems;
            foreach (var prop in Enum.GetValues( typeof( AvatarProps ) )) {
                if( ( AvatarProps ) prop == AvatarProps.Highest || ( AvatarProps ) prop == 0) {
                    continue;
                }

                if ((p & (AvatarProps)prop) == 0) {
                    locked.Add((AvatarProps)prop);
                }
            }

            return locked;
        }

        public AvatarProps GetRandomLockedProp() {
            List<AvatarProps> locked = GetAllLockedProps();

            if (locked.Count == 0) return AvatarProps.None;

            return locked[UnityEngine.Random.Range( 0, locked.Count )];
        }

        public AvatarProps GetNextLockedProp() {
            for( int i = 0; i < m_UnlockOrder.Length; ++i ) {
                // Entries already unlocked are passed over. Once every listed prop is unlocked, a
                // random locked prop is returned instead, or None if nothing is locked.
                if( m_UnlockOrder[i] == AvatarProps.Highest || m_UnlockOrder[i] == 0) {
                    continue;
                }
                if (!IsPropUnlocked( m_UnlockOrder[i] )) {
                    return m_UnlockOrder[i];
                }
            }
            return GetRandomLockedProp();
        }

        public AvatarProps GetRandomProp() {
            List<AvatarProps> props = new List<AvatarProps>();

            foreach( var prop in Enum.GetValues( typeof( AvatarProps ) ) ) {
                if( ( AvatarProps ) prop == AvatarProps.Highest || ( AvatarProps ) prop == 0) {
                    continue;
                }
                
                props.Add( (AvatarProps)prop );
            }

            if( props.Count == 0 ) return AvatarProps.None;

            return props[UnityEngine.Random.Range( 0, props.Count )];
        }

        [ContextMenu("Output All Locked Props")]
        void OutputAllLockedProps() {
            List<AvatarProps> locked = GetAllLockedProps();
            for (int i = 0; i < locked.Count; ++i ) {
                D.CoreLog( "Prop #" + i + " = " + locked[i].ToString(), null );
            }
        }

        [ContextMenu("Output Random Locked Prop")]
        void OutputRandomLockedProp() {
            D.CoreLog( "Random Locked Prop = " + GetRandomLockedProp().ToString(), null );
        }

        [ContextMenu( "Output All Unlocked Props" )]
        void OutputAllUnlockedProps() {
            List<AvatarProps> unlocked = GetAllUnlockedProps();
            for (int i = 0; i < unlocked.Count; ++i) {
                D.CoreLog( "Prop #" + i + " = " + unlocked[i].ToString(), null );
            }
        }

        [ContextMenu( "Output Random Unlocked Prop" )]
        void OutputRandomUnlockedProp() {
            D.CoreLog( "Random Unlocked Prop = " + GetRandomUnlockedProp().ToString(), null );
        }

        [ContextMenu("Output Random Prop")]
        void OutputRandomProp() {
            D.CoreLog( "Random Prop = " + GetRandomProp().ToString(), null );
        }

        [ContextMenu("Lock All Props")]
        void LockAllProps() {
            ServerPrefs.Instance.UnlockedCustomizationItems = 0;
            ServerPrefs.Instance.Save();
        }

        [ContextMenu("Unlock Glasses")]
        void UnlockGlasses() {
            UnlockProp( AvatarProps.Sunglasses );
        }

        [ContextMenu("Unlock Deadstache")]
        void UnlockBoxingGlove() {
            UnlockProp( AvatarProps.Deadstache );
        }

        [ContextMenu("Unlock Cowboy Hat")]
        void UnlockCowboyHat() {
            UnlockProp( AvatarProps.Cowboyhat );
        }

        [ContextMenu("Unlock All Props")]
        void UnlockAll() {
            // Enum.GetValues returns values sorted by unsigned magnitude and the loop stops at
            // Highest. Only props ordered before it are unlocked, including 0, whose OR changes
            // nothing.
            foreach (var prop in Enum.GetValues( typeof( AvatarProps ) )) {
                if( ( AvatarProps ) prop == AvatarProps.Highest ) {
                    break;
                }

                UnlockProp( (AvatarProps)prop );
            }
        }

        [ContextMenu("Unlock Next Prop")]
        void UnlockNext() {
            AvatarProps next = GetNextLockedProp();
            UnlockProp( next );
        }
    }
}
