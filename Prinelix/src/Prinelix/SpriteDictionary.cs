/*
 * Two maps work together: names to loaded sprites, and sprites to how many callers hold them.
 * GetSprite fills both maps and ReturnSprite empties them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix
{
    // Sprites by name from Resources/Sprites, loaded once and shared: each GetSprite is matched
    // by a ReturnSprite, and the last return forgets the sprite.
    public static class SpriteDictionary
    {
        private static readonly Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();
        private static readonly Dictionary<Sprite, int> _users = new Dictionary<Sprite, int>();

        public static Sprite GetSprite(string name)
        {
            // A cached sprite that has since been destroyed compares equal to null under the
            // engine's rules, so it is loaded again.
            if (!_sprites.TryGetValue(name, out Sprite sprite) || sprite == null)
            {
                sprite = Resources.Load<Sprite>("Sprites/" + name);
                if (sprite == null)
                {
                    // A sprite that cannot be found is neither cached nor counted, so passing this
                    // null result to ReturnSprite does nothing.
                    return null;
                }
                _sprites[name] = sprite;
            }
            // TryGetValue leaves users at 0 for a sprite not yet counted, so the first caller sets
            // the count to 1.
            _users.TryGetValue(sprite, out int users);
            _users[sprite] = users + 1;
            return sprite;
        }

        public static void ReturnSprite(Sprite sprite)
        {
            if (sprite == null || !_users.TryGetValue(sprite, out int users))
            {
                return;
            }
            if (users > 1)
            {
                _users[sprite] = users - 1;
                return;
            }
            _users.Remove(sprite);
            // Forgetting the name lets the next GetSprite load the asset again. The loop breaks
            // right after Remove because the dictionary cannot be enumerated further once it has
            // changed.
            foreach (KeyValuePair<string, Sprite> entry in _sprites)
            {
                if (entry.Value == sprite)
                {
                    _sprites.Remove(entry.Key);
                    break;
                }
            }
        }
    }
}
