/*
 * Pairs a local wire connector with its peer connector and records two match flags fixed at
 * construction. Two further checks are computed on demand by asking the local connector to compare
 * its connected components against the peer.
 */
using Autodesk.Mechatronics.Core;
using System;

namespace Autodesk.Mechatronics.CommonCtrls
{
    internal class BaseWirePair
    {
        /// <summary>
        /// Either connector may be null here. The two flags default to false and cannot be changed
        /// after construction.
        /// </summary>
        public BaseWirePair(Connector localWire, Connector peerWire,
            bool wirePropsMatched = false, bool connectedCompsMatched = false)
        {
            _localWire = localWire;
            _peerWire = peerWire;
            _wirePropsMatched = wirePropsMatched;
            _connectedCompsMatched = connectedCompsMatched;
        }

        public Connector LocalWire
        {
            get { return _localWire; }
        }

        public Connector PeerWire
        {
            get { return _peerWire; }
        }

        public bool WirePropsMatched
        {
            get { return _wirePropsMatched; }
        }

        public bool ConnectedCompsMatched
        {
            get { return _connectedCompsMatched; }
        }

        /// <summary>
        /// Computed on each read. Throws NotSupportedException unless both connectors are set, and
        /// otherwise defers to the local connector's comparison with the peer.
        /// </summary>
        public bool ConnectedCompsSwapped
        {
            get
            {
                if (_localWire == null || _peerWire == null)
                    throw new NotSupportedException();

                return _localWire.IsPeerFromToCompSwapping(_peerWire);
            }
        }

        /// <summary>
        /// Same null rule as ConnectedCompsSwapped, so read it only for pairs that have both a
        /// local and a peer wire.
        /// </summary>
        public bool ConnectedCompsInsLocMatched
        {
            get
            {
                if (_localWire == null || _peerWire == null)
                    throw new NotSupportedException();

                return _localWire.IsPeerFromToCompInsLocMatching(_peerWire);
            }
        }

        private Connector _localWire;
        private Connector _peerWire;
        private bool _wirePropsMatched;
        private bool _connectedCompsMatched;
    }
}
