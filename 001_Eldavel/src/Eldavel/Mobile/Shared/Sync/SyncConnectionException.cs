/*
 * Signals that a sync stopped because connectivity was lost, carrying the network state seen at
 * that moment.
 */
using Eldavel.Mobile.Shared.Network;
using System;

namespace Eldavel.Mobile.Shared.Sync
{
    public class SyncConnectionException : Exception
    {
        /// <summary>
        /// State keeps its default value with this constructor.
        /// </summary>
        public SyncConnectionException(string message) : base(message) { }
        public SyncConnectionException(string message, NetworkState networkState) : base(message)
        {
            State = networkState;
        }

        public NetworkState State { get; set; }
    }
}
