/*
 * Serialized asset holding position arrays for three- and four-player layouts, one shared screen Y
 * value, and a minimum and maximum offset range.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.Core
{
  public class ResultScreenRules : ScriptableObject
  {
    public float[] ThreePlayer_Animal_LocalX;
    public float[] FourPlayer_Animal_LocalX;
    public float[] ThreePlayer_AvatarWidget_ScreenX;
    public float[] FourPlayer_AvatarWidget_ScreenX;
    public float AvatarWidget_ScreenY;
    public float AnimalsAnimsOffsetsMin = 0.25f;
    public float AnimalsAnimsOffsetsMax = 0.75f;
  }
}
