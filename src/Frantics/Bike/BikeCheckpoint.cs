/*
 * Renames the checkpoint at Start from its Index, so Index 3 gives "Checkpoint 3".
 */
using System;
using GalvoNor;
using UnityEngine;

namespace Frantics.Bike
{
    public class BikeCheckpoint : BaseGameObject
    {
        public int Index = 0;

        protected override void Start()
        {
            base.Start();
            this.name = "Checkpoint " + Index;
        }
    }
}
