/*
 * Pulls the raw byte payload out of a single HTTP/2 frame so callers can collect header-block and
 * body bytes separately.
 */
using System;
using System.Collections.Generic;
using iotxashttp2netsdk.iot.HttpTwo.Frames;
using NLog;
using iotxashttp2netsdk.iot.HttpTwo;
using iotxashttp2netsdk.iot.HttpTwo.Internal;
using System.Net.Http;

namespace iotxashttp2netsdk.iot.auth.common
{
    public class TranslateFrames
    {
        public TranslateFrames()
        {
        }

        /// <summary>
        /// Returns the tuple (header bytes, data bytes), and at most one of the two lists is
        /// filled. Headers, Continuation and PushPromise frames fill the first list, as long as
        /// their fragment is non-empty. Data frames and GoAway debug data fill the second. For any
        /// other frame type, such as Settings or Ping, both lists come back empty. Callers can
        /// append the results frame by frame to rebuild a header block that is split across
        /// Continuation frames.
        /// </summary>
        public System.Tuple<List<byte>, List<byte>> ParseFrames(HttpTwo.Frames.Frame f)
        {
            List<byte> HeaderFragment = new List<byte>();
            List<byte> DataFragment = new List<byte>();
            if (f.Type == FrameType.Headers || f.Type == FrameType.Continuation)
            {
                IFrameContainsHeaders headersFrame = f as IFrameContainsHeaders;
                if (headersFrame.HeaderBlockFragment != null && headersFrame.HeaderBlockFragment.Length > 0)
                {
                    HeaderFragment.AddRange(headersFrame.HeaderBlockFragment);
                }
            }
            else if (f.Type == FrameType.PushPromise)
            {
                IFrameContainsHeaders headersFrame = f as IFrameContainsHeaders;
                if (headersFrame.HeaderBlockFragment != null && headersFrame.HeaderBlockFragment.Length > 0)
                {
                    HeaderFragment.AddRange(headersFrame.HeaderBlockFragment);
                }
            }
            else if (f.Type == FrameType.Data)
            {
                DataFragment.AddRange((f as DataFrame).Data);
            }
            else if (f.Type == FrameType.GoAway)
            {
                //处理message响应
                if (f is GoAwayFrame goAwayFrame && goAwayFrame.AdditionalDebugData != null && goAwayFrame.AdditionalDebugData.Length > 0)
                {
                    DataFragment.AddRange(goAwayFrame.AdditionalDebugData);
                }
            }

            return Tuple.Create(HeaderFragment, DataFragment);

        }
    }
}
