// Stands in for NLayer.NAudioSupport, which no registry serves here: its Mp3FrameDecompressor, NAudio's IMp3FrameDecompressor
// decoding each frame with NLayer's managed MpegFrameDecoder (IEEE float samples), handed to Mp3FileReader in place of
// Windows' ACM decoder: new Mp3FileReader(stream, wf => new Mp3FrameDecompressor(wf)).
using System;
using NAudio.Wave;

namespace NLayer.NAudioSupport
{
    public class Mp3FrameDecompressor : IMp3FrameDecompressor
    {
        readonly MpegFrameDecoder decoder = new MpegFrameDecoder();
        readonly Mp3FrameWrapper frame = new Mp3FrameWrapper();

        public Mp3FrameDecompressor(WaveFormat waveFormat)
        {
            OutputFormat = WaveFormat.CreateIeeeFloatWaveFormat(waveFormat.SampleRate, waveFormat.Channels);
        }

        public WaveFormat OutputFormat { get; }

        public int DecompressFrame(Mp3Frame mp3Frame, byte[] dest, int destOffset)
        {
            frame.WrappedFrame = mp3Frame;
            return decoder.DecodeFrame(frame, dest, destOffset);
        }

        public void Reset() => decoder.Reset();

        public void Dispose() { }
    }

    /// <summary>NAudio's parsed frame as NLayer reads it: its header's fields and its bits after the header (and CRC).</summary>
    class Mp3FrameWrapper : IMpegFrame
    {
        Mp3Frame f;
        int readOffset, bitsRead;
        ulong bitBucket;

        internal Mp3Frame WrappedFrame { set { f = value; Reset(); } }

        public int SampleRate => f.SampleRate;
        public int SampleRateIndex => (f.RawData[2] >> 2) & 3;
        public int FrameLength => f.FrameLength;
        public int BitRate => f.BitRate;
        public NLayer.MpegVersion Version => f.MpegVersion == NAudio.Wave.MpegVersion.Version1 ? NLayer.MpegVersion.Version1 : f.MpegVersion == NAudio.Wave.MpegVersion.Version2 ? NLayer.MpegVersion.Version2 : f.MpegVersion == NAudio.Wave.MpegVersion.Version25 ? NLayer.MpegVersion.Version25 : NLayer.MpegVersion.Unknown;
        public NLayer.MpegLayer Layer => f.MpegLayer == NAudio.Wave.MpegLayer.Layer1 ? NLayer.MpegLayer.LayerI : f.MpegLayer == NAudio.Wave.MpegLayer.Layer2 ? NLayer.MpegLayer.LayerII : f.MpegLayer == NAudio.Wave.MpegLayer.Layer3 ? NLayer.MpegLayer.LayerIII : NLayer.MpegLayer.Unknown;
        public MpegChannelMode ChannelMode => f.ChannelMode == NAudio.Wave.ChannelMode.Stereo ? MpegChannelMode.Stereo : f.ChannelMode == NAudio.Wave.ChannelMode.JointStereo ? MpegChannelMode.JointStereo : f.ChannelMode == NAudio.Wave.ChannelMode.DualChannel ? MpegChannelMode.DualChannel : MpegChannelMode.Mono;
        public int ChannelModeExtension => f.ChannelExtension;
        public int SampleCount => f.SampleCount;
        public int BitRateIndex => f.BitRateIndex;
        public bool IsCopyrighted => f.Copyright;
        public bool HasCrc => f.CrcPresent;
        public bool IsCorrupted => false;

        public void Reset()
        {
            readOffset = 4 + (f.CrcPresent ? 2 : 0);
            bitBucket = 0;
            bitsRead = 0;
        }

        public int ReadBits(int bitCount)
        {
            if (bitCount < 1 || bitCount > 32) throw new ArgumentOutOfRangeException(nameof(bitCount));
            while (bitsRead < bitCount)
            {
                if (readOffset == f.FrameLength) throw new System.IO.EndOfStreamException();
                bitBucket = (bitBucket << 8) | f.RawData[readOffset++];
                bitsRead += 8;
            }
            var bits = (int)((bitBucket >> (bitsRead - bitCount)) & ((1UL << bitCount) - 1));
            bitsRead -= bitCount;
            return bits;
        }
    }
}
