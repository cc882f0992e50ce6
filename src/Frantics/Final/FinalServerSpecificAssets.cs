/*
 * Holds inspector-assigned assets for the final level: two physics materials, a bomb template with
 * its range material, stomp, lance, jetpack stomp and fast-track prefabs, and a mine template.
 */
using Frantics.Core;
using Frantics.Heavy;
using Frantics.Psycho;
using UnityEngine;

namespace Frantics.Final {
  public class FinalServerSpecificAssets : ServerSpecificAssets {
    [Header("Slipperiness/Fun")]
    public PhysicMaterial LessSlipperyPhysicMat;
    public PhysicMaterial MoreSlipperyPhysicMat;

    [Header("Bombs")]
    public FinalBomb m_BombTemplate;
    public Material RangeMaterial;

    [Header("Skates")]
    public HeavyStomp DefaultStompPrefab;

    [Header("Lance")]
    public PsychoLance LancePrefab;

    [Header("Jetpack")]
    public HeavyStomp DefaultJetStompPrefab;

    [Header("Mine")]
    public FinalMine m_MineTemplate;

    [Header("Fast Track")]
    public FastTrack FastTrackPrefab;
  }
}
