/*
 * Three HDR bloom settings with implicit values Auto 0, On 1 and Off 2.
 */
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public enum HDRBloomMode
    {
        Auto,
        On,
        Off,
    }
}
