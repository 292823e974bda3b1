/*
 * Init does nothing: it registers no damage types and returns at once.
 */
using R2API;
using UnityEngine;

namespace GorpMod.Enemies.Gorp.Content
{
    public class CharacterDamageTypes
    {
        
        public static void Init()
        {
        }
    }
}
