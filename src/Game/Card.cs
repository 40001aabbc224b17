/*
 * Serializable card entry edited in assets; index, fromQuavivex and quavivexCard are runtime-only
 * and are never saved.
 */
using System;
using UnityEngine;
using UnityEngine.U2D;

namespace Game
{
    [Serializable]
    public class Card
    {
        public string name;
        public string worldName;
        public Sprite sprite;
        public SpriteAtlas iconsAtlas;
        public int ar_code;
        public string[] tools;
        [NonSerialized] public int index;
        [NonSerialized] public bool fromQuavivex;
        [NonSerialized] public CardResponse quavivexCard;
    }
}
