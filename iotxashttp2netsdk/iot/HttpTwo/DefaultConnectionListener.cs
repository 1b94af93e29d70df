/*
 * Sorts incoming HTTP/2 frames by kind and hands each to a handler. Settings frames go to one
 * SettingListener created with the instance. A GoAway frame drops the connection from the shared
 * connection list and logs the peer's debug data. Every other frame is routed by its stream id
 * through the connection's ListenerDict. Streams with no entry there are treated as connection
 * traffic.
 */
using iotxashttp2netsdk.iot.auth.common;
using iotxashttp2netsdk.iot.connection;
using iotxashttp2netsdk.iot.HttpTwo.Frames;
using iotxashttp2netsdk.iot.listener;
using NLog;
using System;
using System.Net.Http.Headers;
using System.Text;


namespace iotxashttp2netsdk.iot.HttpTwo
{
    public class DefaultConnectionListener : IConnectionListener
    {

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        
        /// <summary>
        /// Created once per DefaultConnectionListener, so every settings frame this instance sees
        /// goes to the same SettingListener.
        /// </summary>
        private SettingListener settingListener;

        public DefaultConnectionListener()
        {
            settingListener = new SettingListener();
        }

        public void OnDataRead(Http2Stream stream, Frame frame, Http2Connection connection)
        {
            //settingframe
            if (frame is SettingsFrame settingsFrame)
            {
                settingListener.OnSettingHandler(settingsFrame);

            }else if (frame is GoAwayFrame goAwayFrame) //goaway frame
            {
                // ConnectionImpl keeps its connections in a static list, so a fresh instance
                // removes from the same list every other instance uses.
                ConnectionImpl connectionImpl = new ConnectionImpl();
                connectionImpl.RemoveConnection(connection);
                try
                {
                    if (goAwayFrame.AdditionalDebugData != null)
                    {
                        // Encoding.Default turns the debug bytes into text with the platform's
                        // default encoding. The try block only guards this logging, since the
                        // connection is already removed.
                        logger.Warn("connection go away cause:{}", Encoding.Default.GetString(goAwayFrame.AdditionalDebugData));
                    }
                    else
	                {
                        logger.Warn("connection go away cause array:{}", goAwayFrame.AdditionalDebugData);
                    }
                   
                }
                catch (Exception e)
                {
                    logger.Error("parse goaway frame error:{}", e.Message);
                }
            }
            else
            {
                // 通过stream id 判断交互类型
                if (!connection.ListenerDict.ContainsKey(stream.StreamIdentifer))
                {
                    // A stream id with no registered listener, such as one that has not been
                    // mapped yet, falls back to connection handling.
                    new ConnectionListener().OnDataRead(stream, frame, connection);
                }
                else
                {
                    //匹配listener
                    IConnectionListener connectionListener = connection.ListenerDict[stream.StreamIdentifer];

                    // The stored listener is only used for its type: a new instance of that type
                    // gets the frame. A listener matching none of these types means the frame is
                    // dropped without a log.
                    if (connectionListener is PublishListener)
                    {
                        new PublishListener().OnDataRead(stream, frame, connection);
                    }
                    else if (connectionListener is ConnectionListener)
                    {
                        new ConnectionListener().OnDataRead(stream, frame, connection);
                    }
                    else if (connectionListener is UnSubscribeListener)
                    {
                        new UnSubscribeListener().OnDataRead(stream, frame, connection);
                    }
                    else if (connectionListener is SubscribeListener)
                    {
                        new SubscribeListener().OnDataRead(stream, frame, connection);
                    }
                    else if (connectionListener is AckListener)
                    {
                        new AckListener().OnDataRead(stream, frame, connection);
                    }
                }
                
            }
        }
    }
}
