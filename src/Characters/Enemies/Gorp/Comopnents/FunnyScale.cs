/*
 * Every frame, after Update, this sets the object to a uniform scale equal to the configured ear
 * scale.
 */
using GorpMod.Enemies.Gorp.Content;
using UnityEngine;

namespace GorpMod.Characters.Enemies.Gorp.Comopnents
{
    public class FunnyScale : MonoBehaviour
    {
        void LateUpdate()
        {
            transform.localScale = Vector3.one * CharacterConfig.EarScale;
        }
    }
}
