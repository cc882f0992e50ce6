/*
 * Pool manager for the Heavy scene that, after the base Awake, looks up its HeavySceneContext on
 * its own object or a parent.
 */
using GalvoNor;

namespace Frantics.Heavy
{
    public class HeavyPoolManager : BasePoolManager, IHeavySceneContextInjector
    {
        #region Data - Interface - Properties

        public HeavySceneContext HeavySceneContext { get; set; }

        #endregion // Data - Interface - Properties



        #region Methods - Overrides
        protected override void Awake()
        {
            base.Awake();

            this.Inject( gameObject );
        }

        #endregion // Methods - Overrides
    }
}
