/*
 * Two bloom blend modes, Screen and Add, fixed at values 0 and 1.
 */
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public enum BloomScreenBlendMode
    {
        Screen = 0,
        Add = 1,
    }
}
