/*
 * Wraps a CONTINUATION frame, whose whole payload is the next piece of a header block, exposed
 * unchanged as HeaderBlockFragment.
 */
namespace iotxashttp2netsdk.iot.HttpTwo.Frames
{
    public class ContinuationFrame : Frame, IFrameContainsHeaders
    {
        public ContinuationFrame(byte flags, uint streamIdentifier, byte[] payload) : base(FrameType.Continuation, flags, streamIdentifier, payload)
        {
        }

        public byte[] HeaderBlockFragment
        {
            get { return Payload; }
        }
    }
}
