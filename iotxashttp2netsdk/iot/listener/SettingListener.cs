/*
 * Handles the server's HTTP/2 settings frame and keeps at least one connection open. The first
 * frame handled attaches a handler to a shared 10-second timer, and each tick opens a new
 * connection to the stored URL when the connection pool is empty. The maximum connection count and
 * the URL are static fields set by the two-argument constructor, so every instance sees the values
 * of the last one built. ShutDown stops the timer, but the handler stays attached, so a later
 * settings frame starts it again.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Timers;
using iotxashttp2netsdk.iot.connection;
using iotxashttp2netsdk.iot.HttpTwo.Frames;
using NLog;

namespace iotxashttp2netsdk.iot.listener
{
    /// <summary>
    /// 设置参数监听器,设置设备支持最大连接数,超过最大连接数则会被销毁
    /// </summary>
    public class SettingListener
    {
        private static int MaxConnectionCount;

        private int connectionCount = 1;
        
        private const char CONNECTION_COUNT_MARK = 'c';

		//SDK默认支持无限制连接数
        private const int CONNECTION_COUNT_UNLIMITED = 1;

        private static string Url;

        private ConnectionImpl connectionImpl;

        private static System.Timers.Timer createConnection = new System.Timers.Timer(10000);

        /// <summary>
        /// The timer's one handler, registered by the first settings frame.
        /// </summary>
        private static ElapsedEventHandler createConnectionHandler;

        public SettingListener()
        {
        }

        public SettingListener(int maxConnectionCount, string url)
        {
            MaxConnectionCount = maxConnectionCount;
            Url = url;
        }

        /// <summary>
        /// 获取设备最大支持连接数量
        /// </summary>
        public void OnSettingHandler(SettingsFrame frame)
        {
            //定时器监测连接数,如果为空则重新创建
            ElapsedEventHandler handler = (sender, e) => UpdateConnectionCount();
            // CompareExchange stores the handler only when none is set yet. Repeated settings
            // frames therefore don't attach extra handlers that would each open a connection on
            // every tick. The handler that is kept calls back into the first listener that handled
            // a frame.
            if (Interlocked.CompareExchange(ref createConnectionHandler, handler, null) == null)
            {
                createConnection.Elapsed += handler;
            }
            createConnection.Start();
            Dictionary<char, long> settings = frame.settings;
            if (!settings.ContainsKey(CONNECTION_COUNT_MARK))
            {
                return;
            }
            // Convert.ToInt32 throws OverflowException if the server sends a value outside the int
            // range.
            int maxCount = Convert.ToInt32(settings[CONNECTION_COUNT_MARK]);
            // connectionCount takes the server's value only when multi-connection was requested
            // (MaxConnectionCount is 2). With 1 it stays 1.
            if (MaxConnectionCount > CONNECTION_COUNT_UNLIMITED)
            {
                Interlocked.Exchange(ref connectionCount, maxCount);
            }

        }

        private void UpdateConnectionCount()
        {
            // The constant is 1, so this returns while any connection exists. Only an empty pool
            // gets a new connection.
            if (ConnectionImpl.AllConnections.Count >= CONNECTION_COUNT_UNLIMITED)
            {
                return;
            }
            NewConnection();
        }

        /// <summary>
        /// 结束定时器
        /// </summary>
        public static void ShutDown()
        {
            createConnection.Stop();
        }

        /// <summary>
        /// 创建新的连接
        /// </summary>
        private void NewConnection()
        {
            connectionImpl = new ConnectionImpl();
            connectionImpl.CreateConnection(Url);
        }
        
    }
}
