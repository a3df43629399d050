/*
 * Pairs a scene transform where food is hung with the Smoking currently on it, where null means
 * free.
 */
using System;
using UnityEngine;

namespace Prinelix.Crafting
{
    [Serializable]
    public class SmokableAttachingPosition
    {
        [SerializeField]
        private Transform _attachingPosition;

        public Smoking Smokable;

        public Transform AttachingPosition
        {
            get { return _attachingPosition; }
        }
    }
}
