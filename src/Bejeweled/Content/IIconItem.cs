/*
 * Declares a sprite that a content item shows as its icon.
 */
using UnityEngine;

namespace Bejeweled.Content
{
    public interface IIconItem
    {
        Sprite GetIcon();
    }
}
