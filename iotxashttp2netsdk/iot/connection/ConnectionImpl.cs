/*
 * Tracks authorized HTTP/2 connections in one static list that every ConnectionImpl instance
 * shares. It creates, picks, adds and removes entries in that list.
 */
using System.Collections.Generic;
using System.Threading;
using iotxashttp2netsdk.iot.HttpTwo;
using iotxashttp2netsdk.iot.auth.common;
using iotxashttp2netsdk.iot.message;
using System;
using System.Net.Http;
using NLog;

namespace iotxashttp2netsdk.iot.connection
{
    public class ConnectionImpl
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        public static int ConnSize = 1;
        private MessageClient messageClient;
        public static List<Http2Connection> AllConnections = new List<Http2Connection>();

        public ConnectionImpl()
        {
            this.messageClient = new MessageClient();
        }

        public void CreateConnection(string url)
        {
            // ConnSize goes up by one for each creation request with Interlocked. It is not tied
            // to the list size, and it starts at 1.
            messageClient.CreateNewConnection(url);
            Interlocked.Add(ref ConnSize, 1);
        }


        /// <summary>
        /// With an empty list, Next(0, 0) returns 0 and the method returns null, so callers must
        /// check for null before use.
        /// </summary>
        public Http2Connection GetRandomConnection()
        {
            Random random = new Random();
            int index = random.Next(0, ConnectionImpl.AllConnections.Count);
            return ConnectionImpl.AllConnections.Count == 0 ? null : ConnectionImpl.AllConnections[index];
        }

        /// <summary>
        /// Connections that are not AUTHORIZED are logged and skipped. No duplicate check is made,
        /// so adding the same connection twice lists it twice.
        /// </summary>
        public void AddNewConnection(Http2Connection connection)
        {
            if (!ConnectionStatus.AUTHORIZED.Equals(connection.Status))
            {
                logger.Info("connection has not authorization");
                return;
            }

            ConnectionImpl.AllConnections.Add(connection);
        }


        public void RemoveConnection(Http2Connection connection)
        {
            // Matches by ConnectionId, so every entry with that id is removed, duplicates
            // included.
            ConnectionImpl.AllConnections.RemoveAll(a => a.ConnectionId == connection.ConnectionId);
        }
    }
}
