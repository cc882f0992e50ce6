/*
 * Distinguishes a term that is plain text from a term that names a bundle.
 */
using UnityEngine;

namespace LansaRex.BelmeLix
{
    public enum BelmeLixTermType
    {
        TEXT,
        BUNDLE_NAME
    }
}
