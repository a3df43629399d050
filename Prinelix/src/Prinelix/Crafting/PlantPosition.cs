/*
 * One set of spots for plants; Plot chooses the set by crop size.
 */
using System;
using UnityEngine;

namespace Prinelix.Crafting
{
    [Serializable]
    public class PlantPosition
    {
        public Transform[] Positions;
    }
}
