/*
 * Wraps one received frame for the received event; the constructor keeps the given array itself
 * and does not copy it.
 */
using System;

namespace Core.Game.Network.Common
{
    
    public class BytesEventArgs : EventArgs
    {
        private byte[] bytes;
        public BytesEventArgs(byte[] _bytes)
        {
            bytes = _bytes;
        }

        public byte[] Message
        {
            get => bytes;
            set => bytes = value;
        }
    }
}
