/*
 * Boost that draws a two-point line from its pin to each added target and moves both ends of every
 * line each frame. AddTarget appends to the target list and the line list together, and
 * ClearAllTargets empties both. Index i in one list therefore pairs with index i in the other,
 * which Update relies on.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Frantics.Boosts
{
   public class TinFoilHatBoostItem : BoostItem
   {
      public override BoostType ItemType { get { return BoostType.TinFoilHat; } }

      [SerializeField] protected Transform m_ElectroPin;
      [SerializeField] protected LineRenderer m_ElectroEffectPrefab;

      List<Transform> m_ElectroEffectTargets = new List<Transform>();
      List<LineRenderer> m_ElectroEffectObjects = new List<LineRenderer>();
      protected override void Awake()
      {
         base.Awake();
      }

      public void ClearAllTargets()
      {
         for (int i = 0; i < m_ElectroEffectObjects.Count; i++)
         {
            // Each spawned line is destroyed before both lists are cleared, so no lines are left
            // behind in the scene.
            Destroy(m_ElectroEffectObjects[i].gameObject);
         }
         m_ElectroEffectObjects.Clear();
         m_ElectroEffectTargets.Clear();
      }

      public void AddTarget(Transform target)
      {
         m_ElectroEffectTargets.Add(target);

         var newEffectPointsCount = 2;

         var newElectroEffect = Instantiate(m_ElectroEffectPrefab);
         m_ElectroEffectObjects.Add(newElectroEffect);
         // Each line has exactly two points: point 0 at the pin and point 1 at the target.
         newElectroEffect.positionCount = newEffectPointsCount;
         newElectroEffect.SetPosition(0, m_ElectroPin.position);
         newElectroEffect.SetPosition(1, target.position);
         newElectroEffect.gameObject.SetActive(true);
      }

      protected override void Update()
      {
         base.Update();
         // Update effect waypoints
         for (int i = 0; i < m_ElectroEffectObjects.Count; i++)
         {
            // Both ends are refreshed every frame so the lines stay attached while the pin and
            // targets move.
            m_ElectroEffectObjects[i].SetPosition(0, m_ElectroPin.position);
            m_ElectroEffectObjects[i].SetPosition(1, m_ElectroEffectTargets[i].position);
         }
      }
   }
}
