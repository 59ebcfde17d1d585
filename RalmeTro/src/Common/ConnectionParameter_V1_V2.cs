/*
 * Holds a connection's port, protocol version and identifier, and treats two instances as equal by
 * identifier alone.
 */
using System;

namespace RalmeTro.Common
{
    public class ConnectionParameter_V1_V2
    {
        private string id;
        public string port;
        public string protocolVersion;

        public ConnectionParameter_V1_V2(string port, string protocolversion, string identifier)
        {
            id = identifier;
            this.port = port;
            protocolVersion = protocolversion;
        }

        /// <summary>
        /// Equal only when runtime types match exactly and ids are equal; port and protocolVersion
        /// play no part.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (!obj.GetType().Equals(GetType())) return false;
            ConnectionParameter_V1_V2 cp = (ConnectionParameter_V1_V2)obj;
            if (id == cp.id) return true;
            return false;
        }

        public override int GetHashCode()
        {
            return id.GetHashCode();
        }

    }
}
