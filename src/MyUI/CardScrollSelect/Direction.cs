/*
 * Whether a card scroll selector moves horizontally or vertically.
 */
using UnityEngine;

namespace MyUI.CardScrollSelect
{
    internal enum Direction { HORIZONTALLY, VERTICALLY }
}
