// Stand-in for Unity Standard Assets' UnityStandardAssets.ImageEffects.BloomOptimized (a camera bloom effect's switch and threshold; no rendering).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BloomOptimized : MonoBehaviour
    {
        public float threshold = 0.25f;

        public BloomOptimized()
        {
        }
    }
}
