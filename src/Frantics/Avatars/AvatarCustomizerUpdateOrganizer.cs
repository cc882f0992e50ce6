/*
 * Collects the ITransformCustomizable components on this object's descendants, sorts them by
 * UpdateOrder, initializes them, then updates their transforms each LateUpdate in that order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using GalvoNor;

namespace Frantics.Avatars {
    public class AvatarCustomizerUpdateOrganizer : BaseGameObject {
        ITransformCustomizable[] m_Customizables;
        protected override void Awake() {
            base.Awake();
            // Initialize is public and may run before Awake; the null check stops a second rebuild
            // and a second Initialize call on each customizable.
            if ( m_Customizables == null )
                Initialize();
        }
        public void Initialize() {
            List<ITransformCustomizable> customizables = new List<ITransformCustomizable>();
            AddCustomizables( customizables, cachedTransform );
            // OrderBy is stable, so equal UpdateOrder values keep the order the hierarchy walk
            // found them in.
            m_Customizables = customizables.OrderBy( c => c.UpdateOrder ).ToArray();
            InitializeCustomizables();
        }
        /// <summary>
        /// Takes all direct children's components before descending into any child; the root's own
        /// components are never collected.
        /// </summary>
        void AddCustomizables( List<ITransformCustomizable> customizables, Transform t ) {
            for ( int i = 0; i < t.childCount; i++ ) {
                Transform child = t.GetChild( i );
                List<ITransformCustomizable> childCustomizables = child.GetComponents<ITransformCustomizable>().OrderBy( c => c.UpdateOrder ).ToList();
                if ( childCustomizables.Count > 0 )
                    customizables.AddRange( childCustomizables );
            }
            for ( int i = 0; i < t.childCount; i++ ) {
                AddCustomizables( customizables, t.GetChild( i ) );
            }
        }
        void InitializeCustomizables() {
            foreach ( ITransformCustomizable cust in m_Customizables ) {
                cust.Initialize();
            }
        }
        void LateUpdate() {
            for ( int i = 0; i < m_Customizables.Length; i++ ) {
                // Inactive customizables stay in the array and are skipped.
                if ( m_Customizables[ i ].IsActiveAndEnabled )
                    m_Customizables[ i ].UpdateTransforms();
            }
        }
    }
}
