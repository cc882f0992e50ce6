/*
 * Marks a GameObject with an integer objID for other code to read.
 */
using GalvoNor;
using Frantics.Chu;
using UnityEngine;

namespace Frantics.Chu
{
    public class ChuSmartObjPosition : MonoBehaviour
    {
        public int objID;
    }
}
