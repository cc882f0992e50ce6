/*
 * Keeps the listed scene objects as inactive templates. On Awake and on every
 * Heavy_RoundResetEvent it replaces the active copies with fresh ones, so each round starts with
 * untouched objects.
 */
using System.Collections.Generic;
using GalvoNor;
using UnityEngine;

namespace Frantics.Heavy
{
    public class HeavyRecreateOnNewRound : BaseGameObject
    {
        #region Data - Inspector

        [SerializeField]
        private List<GameObject> m_ObjectsToRecreate = new List<GameObject>();

        #endregion // Data - Inspector



        #region Data - Private

        private List<GameObject> m_Clones = new List<GameObject>();

        #endregion // Data - Private



        #region Methods - Overrides

        protected override void Awake()
        {
            base.Awake();

            CreateClones();

            KNEvents.Instance.AddListener<Heavy_RoundResetEvent>( OnRoundReset );
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            KNEvents.Instance.RemoveListener<Heavy_RoundResetEvent>( OnRoundReset );
        }

        #endregion // Methods - Overrides



        #region Methods - Events

        private void OnRoundReset( Heavy_RoundResetEvent e )
        {
            CreateClones();
        }

        #endregion // Methods - Events



        #region Methods - Private

        private void CreateClones()
        {
            for( int i = 0; i < m_Clones.Count; ++i )
            {
                // Previous clones are destroyed before new ones are made. The list is then
                // cleared, so it holds only the current set of copies.
                Destroy( m_Clones[i] );
            }
            m_Clones.Clear();

            for( int i = 0; i < m_ObjectsToRecreate.Count; ++i )
            {
                // The template is deactivated before cloning, so the clone starts inactive and
                // wakes only after it has been parented and enabled below.
                m_ObjectsToRecreate[i].SetActive( false );

                var obj = Instantiate<GameObject>( m_ObjectsToRecreate[i] );

                obj.transform.parent = m_ObjectsToRecreate[i].transform.parent;

                obj.SetActive( true );

                m_Clones.Add( obj );

            }
        }

        #endregion // Methods - Private
    }
}
