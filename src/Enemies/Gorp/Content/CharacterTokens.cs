using GorpMod.Characters.Enemies.Gorp;
using R2API;

namespace GorpMod.Enemies.Gorp.Content
{
    /// <summary>
    /// Adds the text of the boss's name and subtitle tokens.
    /// </summary>
    public static class CharacterTokens
    {
        public static void Init()
        {
            LanguageAPI.Add(GorpCharacter.TOKEN_PREFIX + "NAME", "Gorp");
            LanguageAPI.Add(GorpCharacter.TOKEN_PREFIX + "SUBTITLE", "Ravenous Mass");
        }
    }
}
